<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.InboxSummaryControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="aggregatedPanel" runat="server" />
