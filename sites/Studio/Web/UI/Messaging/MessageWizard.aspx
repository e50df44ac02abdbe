<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="messageEditorPage" runat="server"><ContentTemplate><sd:WizardButton ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="MainValidationSummary" runat="server" />
</form>
</body>
</html>
