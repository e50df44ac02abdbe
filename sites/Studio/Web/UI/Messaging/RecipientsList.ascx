<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientsList, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="recipicentListUpdatePanel" runat="server" />
<asp:ListView ID="recipientsList" runat="server" />
<asp:LinkButton ID="addDistributionButton" runat="server" />
<asp:Button ID="refreshRecipientsButton" runat="server" />
<input type="hidden" id="returnValueHidden" runat="server" />
