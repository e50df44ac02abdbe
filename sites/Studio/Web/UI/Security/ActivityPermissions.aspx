<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.ActivityPermissions, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="PermissionGrid" Src="~/Web/UI/Security/PermissionGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="PermissionsGridPage" runat="server"><ContentTemplate><uc:PermissionGrid ID="PermissionGridControl" runat="server" /><asp:LinkButton ID="AddUsersPermissions" runat="server" /><asp:LinkButton ID="AddGroupsPermissions" runat="server" /><asp:LinkButton ID="AddProcessRolePermissions" runat="server" /><asp:LinkButton ID="ClearAllPermissions" runat="server" Text="Clear all permissions" OnClick="OnClearAllPermissions" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
