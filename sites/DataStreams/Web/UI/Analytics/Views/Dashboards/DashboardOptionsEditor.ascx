<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardOptionsEditor, SelleZo.Sequence.DataStreams.Design" %>
<asp:DropDownList ID="FilterAppearanceDropDownList" runat="server" />
