<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.DimensionsControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="dimensionsPanel" runat="server" />
