<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DashboardDefinitionWindowView, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="shell9" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell9:ApplicationWindow ID="ApplicationWindow" runat="server" />
