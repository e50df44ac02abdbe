<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sm" Namespace="SelleZo.Sequence.Design.Web.UI.Messaging" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RecipientDistributionList" Src="~/Web/UI/Messaging/RecipientDistributionList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="messageEditorPage" runat="server"><ContentTemplate><sm:MessageEditor ID="messageEditor" runat="server"><uc:RecipientDistributionList ID="Recipients" runat="server" /></sm:MessageEditor><sd:WizardButton ID="Ok" ButtonType="Ok" runat="server" /><sd:WizardButton ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="MainValidationSummary" runat="server" />
</form>
</body>
</html>
