<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.DataStreamSelector, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="DataStreamSelectorPanel" runat="server" />
