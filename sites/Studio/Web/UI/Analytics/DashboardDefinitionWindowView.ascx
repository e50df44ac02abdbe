<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardDefinitionWindowView, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell:ApplicationWindow ID="ApplicationWindow" runat="server" />
