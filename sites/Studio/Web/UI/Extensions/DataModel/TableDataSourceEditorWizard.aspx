<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.TableDataSourceEditorWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="TableDataSourceEntityEditor" Src="~/Web/UI/Extensions/DataModel/TableDataSourceEntityEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="TableDataSourceQueryProperties" Src="~/Web/UI/Extensions/DataModel/TableDataSourceQueryProperties.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourceTablePropertiesPage" runat="server"><ContentTemplate><uc:TableDataSourceQueryProperties ID="TableDataSourceQueryPropertiesControl" runat="server" /></ContentTemplate><FooterTemplate><asp:PlaceHolder ID="OkCancelPlaceHolder" runat="server" /><asp:PlaceHolder ID="NextCancelPlaceHolder" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="DataSourceEditorPage" runat="server"><ContentTemplate><uc:TableDataSourceEntityEditor ID="TableDataSourceEntityEditorControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
