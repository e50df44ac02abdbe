<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DueDateWizard, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DueDateEditor" Src="~/Web/UI/HotOperations/Activities/DynamicTask/DueDateEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="dueDateEditorPage" runat="server"><ContentTemplate><uc:DueDateEditor ID="DueDateEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
