<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.SharedInstancesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="SharedInstancesContainer" runat="server" />
