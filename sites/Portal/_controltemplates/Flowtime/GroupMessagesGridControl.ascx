<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.GroupMessagesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="MessagesContainer" runat="server" />
