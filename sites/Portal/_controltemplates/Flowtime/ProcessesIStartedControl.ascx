<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ProcessesIStartedControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="aggregatedPanel" runat="server" />
