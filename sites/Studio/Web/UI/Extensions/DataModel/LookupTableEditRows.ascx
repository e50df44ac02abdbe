<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.LookupTableEditRows, SelleZo.Sequence.Extensions.Design" %>
<asp:ListView ID="lookupTableListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:LinkButton ID="queryNameLink" runat="server" /><table><tr><td id="tableCell" runat="server"></td></tr></table></ItemTemplate></asp:ListView>
<asp:UpdatePanel ID="DataSourceUpdatePanel" runat="server" />
<asp:Button ID="EditButton" runat="server" />
