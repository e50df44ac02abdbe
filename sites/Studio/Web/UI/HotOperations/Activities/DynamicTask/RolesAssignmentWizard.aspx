<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.RolesAssignmentWizard, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DynamicTaskActivityRolesEditor" Src="~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityRolesEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="rolesEditorPage" runat="server"><ContentTemplate><uc:DynamicTaskActivityRolesEditor ID="RolesEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
