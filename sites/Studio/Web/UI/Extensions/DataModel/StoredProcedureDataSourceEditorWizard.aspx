<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.StoredProcedureDataSourceEditorWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="StoredProcedureDataSourceEditor" Src="~/Web/UI/Extensions/DataModel/StoredProcedureDataSourceEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="StoredProcedureDataSourceEntityEditor" Src="~/Web/UI/Extensions/DataModel/StoredProcedureDataSourceEntityEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourceTablePropertiesPage" runat="server"><ContentTemplate><uc:StoredProcedureDataSourceEditor ID="StoredProcedureDataSourceEditorControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="DataSourceEditorPage" runat="server"><ContentTemplate><uc:StoredProcedureDataSourceEntityEditor ID="StoredProcedureDataSourceEntityEditorControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
