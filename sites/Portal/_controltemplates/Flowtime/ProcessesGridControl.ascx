<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ProcessesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="ProcessesContainer" runat="server" />
