<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticsList, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="StatisticsListUpdatePanel" runat="server" />
<asp:ListBox ID="StatisticsLst" runat="server" AutoPostBack="true" OnSelectedIndexChanged="StatisticsList_SelectedIndexChanged" />
<asp:Button ID="AddButton" runat="server" Text="Add" />
<asp:Button ID="EditButton" runat="server" Text="Edit" />
<asp:Button ID="RemoveButton" runat="server" Text="Remove" OnClick="RemoveButton_Click" />
<asp:Button ID="RefreshButton" runat="server" Text="Refresh" OnClick="RefreshButton_Click" />
