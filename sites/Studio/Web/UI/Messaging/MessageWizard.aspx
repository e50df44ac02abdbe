<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sm" Namespace="SelleZo.Sequence.Design.Web.UI.Messaging" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MessageDetails" Src="~/Web/UI/Messaging/MessageDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="RecipientDistributionList" Src="~/Web/UI/Messaging/RecipientDistributionList.ascx" %>
<%@ Register TagPrefix="uc" TagName="AdvancedMessage" Src="~/Web/UI/Messaging/AdvancedMessage.ascx" %>
<%@ Register TagPrefix="uc" TagName="MessageAttachments" Src="~/Web/UI/Messaging/MessageAttachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="MessageProperties" Src="~/Web/UI/Messaging/MessageProperties.ascx" %>
<%@ Register TagPrefix="uc" TagName="ReminderSettings" Src="~/Web/UI/Messaging/ReminderSettings.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="messageEditorPage" runat="server"><ContentTemplate><sm:MessageEditor ID="messageEditor" runat="server"><uc:MessageDetails ID="Details" runat="server" /><uc:RecipientDistributionList ID="Recipients" runat="server" /><uc:AdvancedMessage ID="Advanced" runat="server" /><uc:MessageAttachments ID="Attachments" runat="server" /><uc:MessageProperties ID="Properties" runat="server" /><uc:ReminderSettings ID="Reminders" runat="server" /></sm:MessageEditor><sd:WizardButton ID="Ok" ButtonType="Ok" runat="server" /><sd:WizardButton ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="MainValidationSummary" runat="server" />
</form>
</body>
</html>
