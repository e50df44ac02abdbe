<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardPropertiesEditor, SelleZo.Sequence.DataStreams.Design" %>
<asp:TextBox ID="DashboardNameTextBox" runat="server" />
<asp:CustomValidator ID="CustomValidatorExistingDashboardName" runat="server" />
