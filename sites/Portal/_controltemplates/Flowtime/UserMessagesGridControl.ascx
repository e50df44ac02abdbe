<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.UserMessagesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="MessagesContainer" runat="server" />
