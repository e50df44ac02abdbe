<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteKPIEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="KPISegmentsGrid" runat="server" OnItemDataBound="OnKPISegmentsGridDataBound"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:TextBox ID="nameTextBox" runat="server" /><rad:RadNumericTextBox ID="maximumValueTextBox" runat="server" /><rad:RadColorPicker ID="colorPicker" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:CustomValidator ID="SegmentNameUniqueValidator" runat="server" ErrorMessage="Segment names must be unique." OnServerValidate="OnValidateSegmentNameUnique" />
<asp:CustomValidator ID="MaximumValueUniqueValidator" runat="server" ErrorMessage="Segment maximum values must be unique." OnServerValidate="OnValidateMaximumValueUnique" />
<asp:CustomValidator ID="MaximumValueRangeValidator" runat="server" ErrorMessage="Each segment's maximum value must be greater than the minimum value." OnServerValidate="OnValidateMaximumValueRange" />
<asp:TextBox ID="DashboardSuiteKPINameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="DashboardSuiteKPINameRegularExpressionValidator" ControlToValidate="DashboardSuiteKPINameTextBox" runat="server" />
<asp:CustomValidator ID="CustomValidatorExistingDashboardSuiteKPIName" ControlToValidate="DashboardSuiteKPINameTextBox" runat="server" OnServerValidate="OnValidateExistingDashboardSuiteKPIName" />
<rad:RadNumericTextBox ID="DashboardSuiteKPIMinimumValue" runat="server" />
<asp:Panel ID="AddSegmentPanel" runat="server" />
<rad:RadButton ID="AddSegment" runat="server" Text="Add segment" OnClick="OnAddSegmentLinkClick" />
