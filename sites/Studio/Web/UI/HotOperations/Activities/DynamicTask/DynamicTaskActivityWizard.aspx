<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DynamicTaskActivityWizard, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DynamicTaskActivityEditor" Src="~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="activityDetailsPage" runat="server"><ContentTemplate><uc:DynamicTaskActivityEditor ID="dynamicTaskActivityEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
