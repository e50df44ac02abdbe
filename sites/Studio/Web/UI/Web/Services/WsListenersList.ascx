<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsListenersList, SelleZo.Sequence.Design" %>
<asp:ListBox ID="WsListenersDropDownList" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
