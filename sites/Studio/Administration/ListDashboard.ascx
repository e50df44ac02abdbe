<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.ListDashboard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadListView ID="itemsListView" runat="server" />
<input type="button" id="loadMoreItemsBtn" runat="server" />
