<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.DelegationGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="DelegationContainer" runat="server" />
