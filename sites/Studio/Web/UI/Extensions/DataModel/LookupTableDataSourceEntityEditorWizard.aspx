<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.LookupTableDataSourceEntityEditorWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="LookupTableDataSourceEntityEditor" Src="~/Web/UI/Extensions/DataModel/LookupTableDataSourceEntityEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourcesListPage" runat="server"><ContentTemplate><uc:LookupTableDataSourceEntityEditor ID="LookupTableDataSourceEntityEditorControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
