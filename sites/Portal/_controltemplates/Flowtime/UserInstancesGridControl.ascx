<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.UserInstancesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="UserInstancesContainer" runat="server" />
