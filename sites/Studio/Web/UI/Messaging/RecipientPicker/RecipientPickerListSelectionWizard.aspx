<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.RecipientPickerListSelectionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RecipientPickerListSelector" Src="~/Web/UI/Messaging/RecipientPicker/RecipientPickerListSelector.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="RecipientPickerListSelectionWizardForm" runat="server">
<sd:WizardTemplatedPage ID="RecipientPickerListWizardPage" runat="server"><ContentTemplate><uc:RecipientPickerListSelector ID="RecipientsPickerListSelector" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
</form>
</body>
</html>
