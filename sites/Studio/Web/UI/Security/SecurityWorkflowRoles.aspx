<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.SecurityWorkflowRoles, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SecurityRolesList" Src="~/Web/UI/Security/Controls/SecurityRolesList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="PermissionsGridPage" runat="server"><ContentTemplate><uc:SecurityRolesList ID="SecurityRolesList" runat="server" OnNeedDataSource="SecurityRolesList_NeedDataSource" OnEveryoneCheckedChanged="SecurityRolesList_EveryoneCheckedChanged" OnRoleAssignmentsOptionsItemDataBinding="SecurityRolesList_RoleAssignmentsOptionsItemDataBinding" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
