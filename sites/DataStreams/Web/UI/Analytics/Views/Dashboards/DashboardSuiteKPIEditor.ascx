<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteKPIEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="KPISegmentsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:TextBox ID="nameTextBox" runat="server" /><rad:RadNumericTextBox ID="maximumValueTextBox" runat="server" /><rad:RadColorPicker ID="colorPicker" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:TextBox ID="DashboardSuiteKPINameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="DashboardSuiteKPINameRegularExpressionValidator" ControlToValidate="DashboardSuiteKPINameTextBox" runat="server" />
<asp:CustomValidator ID="CustomValidatorExistingDashboardSuiteKPIName" runat="server" />
<rad:RadNumericTextBox ID="DashboardSuiteKPIMinimumValue" runat="server" />
<asp:Panel ID="AddSegmentPanel" runat="server" />
<rad:RadButton ID="AddSegment" runat="server" />
