<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardEntityDataModelWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="uc" TagName="DataSourcesList" Src="~/Web/UI/Extensions/DataModel/DataSourcesList.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourcesListPage" runat="server"><ContentTemplate><uc:DataSourcesList ID="DataSourcesListControl" runat="server" /><asp:CustomValidator ID="QuerySelectedValidator" runat="server" ErrorMessage="Select a query." OnServerValidate="OnQuerySelectedValidatorServerValidate" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
</form>
</body>
</html>
