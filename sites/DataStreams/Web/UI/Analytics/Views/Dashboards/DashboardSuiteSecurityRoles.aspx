<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteSecurityRoles, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="controls10" TagName="SecurityRolesList" Src="~/Web/UI/Security/Controls/SecurityRolesList.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="PermissionsGridPage" runat="server"><ContentTemplate><controls10:SecurityRolesList ID="SecurityRolesList" runat="server" OnNeedDataSource="OnSecurityRolesListNeedDataSource" OnEveryoneCheckedChanged="OnSecurityRolesListEveryoneCheckedChanged" OnRoleAssignmentsOptionsItemDataBinding="OnSecurityRolesListRoleAssignmentsOptionsItemDataBinding" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
