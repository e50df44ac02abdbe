<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.NewEntityPropertyWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="TableDataSourceEntityEditor" Src="~/Web/UI/Extensions/DataModel/TableDataSourceEntityEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="NewFieldWizard" runat="server">
<sd:WizardTemplatedPage ID="EntityEditorPage" runat="server"><ContentTemplate><uc:TableDataSourceEntityEditor ID="TableDataSourceEntityEditorControl" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="OkButton" runat="server" ButtonType="Ok" OnClick="OkButtonOnClick" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
