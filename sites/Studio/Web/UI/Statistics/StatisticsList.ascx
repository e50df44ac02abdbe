<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticsList, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="StatisticsListUpdatePanel" runat="server" />
<asp:ListBox ID="StatisticsLst" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
