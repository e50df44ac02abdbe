<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RoleAssignmentsContainer, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RoleAssignmentsEditor" Src="~/Web/UI/Security/RoleAssignmentsEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server" OnOkButtonClick="OkButton_Click">
<sd:WizardTemplatedPage ID="RoleAssignmentsPage" runat="server"><ContentTemplate><uc:RoleAssignmentsEditor ID="RoleAssignmentsEditorControl" runat="server" OnNeedDataSource="RoleAssignmentsEditorControl_NeedDataSource" OnTabsPreRender="RoleAssignmentsEditorControl_TabsPreRender" /></ContentTemplate><FooterTemplate><sd:WizardButtonGroup ID="Buttons" runat="server" Buttons="Ok,Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="updatePanel" runat="server" />
