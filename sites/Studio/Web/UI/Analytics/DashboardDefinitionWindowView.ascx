<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardDefinitionWindowView, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="shell9" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell9:ApplicationWindow ID="ApplicationWindow" runat="server" />
