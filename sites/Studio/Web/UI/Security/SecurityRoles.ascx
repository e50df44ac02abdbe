<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.SecurityRoles, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SecurityRolesList" Src="~/Web/UI/Security/Controls/SecurityRolesList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="PermissionsGridPage" runat="server"><ContentTemplate><uc:SecurityRolesList ID="SecurityRolesList" runat="server" OnNeedDataSource="OnSecurityRolesListNeedDataSource" OnEveryoneCheckedChanged="OnSecurityRolesListEveryoneCheckedChanged" OnRoleAssignmentsOptionsItemDataBinding="OnSecurityRolesListRoleAssignmentsOptionsItemDataBinding" /><asp:Label ID="SecurityRolesTitleLabel" runat="server" /><asp:Label ID="SecurityRolesHintLabel" runat="server" /><asp:Label ID="SecurityRolesNoteLabel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
