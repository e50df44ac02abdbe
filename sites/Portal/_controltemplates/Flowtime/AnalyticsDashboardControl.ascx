<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.AnalyticsDashboardControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="DashboardContainerPanel" runat="server" />
