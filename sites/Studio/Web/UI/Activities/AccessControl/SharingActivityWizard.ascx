<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.AccessControl.SharingActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SecurityRolesList" Src="~/Web/UI/Security/Controls/SecurityRolesList.ascx" %>
<sd:WizardForm ID="WizardForm" OnActivePageChanged="OnWizardActivePageChanged" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="RolesPage" runat="server"><ContentTemplate><uc:SecurityRolesList ID="SecurityRolesList" ModuleId="c1f6a78e-2004-4001-a7dd-c5e5ff315d9b" ComponentName="SelleZo.Sequence.WorkflowRuntime" OnPopulateRolesList="RoleList_PopulateRolesList" OnNeedDataSource="SecurityRolesList_NeedDataSource" OnEveryoneCheckedChanged="SecurityRolesList_EveryoneCheckedChanged" OnRoleAssignmentsOptionsItemDataBinding="SecurityRolesList_RoleAssignmentsOptionsItemDataBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
