<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ProcessesIOwnControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="aggregatedPanel" runat="server" />
