<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientsWizard, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/Wizard.master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RecipientsPicker" Src="~/Web/UI/Messaging/RecipientsPicker.ascx" %>
<asp:Content ContentPlaceHolderID="sm" runat="server" />
<asp:Content ContentPlaceHolderID="wh" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="recipientsWizard" runat="server"><ContentTemplate><uc:RecipientsPicker ID="recipientsPicker" runat="server" /><asp:Button ID="UpdateButton" Text="Update" OnClick="OnUpdateButtonClick" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</asp:Content>
