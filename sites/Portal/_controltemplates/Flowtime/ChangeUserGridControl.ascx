<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ChangeUserGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="ChangeUserContainer" runat="server" />
