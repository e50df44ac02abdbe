<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowStageItemSetWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowStageSetItemsEditor" Src="~/Web/UI/WorkflowStageSetItemsEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server" OnOkButtonClick="OnOkButtonClick">
<sd:WizardTemplatedPage ID="WorkflowStagesPage" runat="server"><ContentTemplate>
<uc:WorkflowStageSetItemsEditor ID="WorkflowStageItemSetEditor" runat="server" /><sd:WizardButton ID="OkButton" runat="server" ButtonType="Ok" /><sd:WizardButton ID="CancelButton" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
