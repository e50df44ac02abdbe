<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuitePropertiesEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TextBox ID="DashboardSuiteNameTextBox" runat="server" />
<asp:CustomValidator ID="CustomValidatorExistingDashboardSuiteName" ControlToValidate="DashboardSuiteNameTextBox" runat="server" OnServerValidate="ValidateExistingDashboardSuiteName" />
<asp:TextBox ID="DashboardSuiteAliasTextBox" runat="server" />
<asp:Label ID="ContainerPanelMainLabel" runat="server" />
<asp:Label ID="ContainerPanelSecLabel" runat="server" />
<asp:TextBox ID="DashboardContainerTextbox" runat="server" />
<asp:Panel ID="AuthorizationPolicyPanel" runat="server" />
<asp:Label ID="AuthorizationPolicyMainLabel" runat="server" />
<asp:Label ID="AuthorizationPolicySecLabel" runat="server" />
<rad:RadComboBox ID="AuthorizationPolicyCombo" runat="server" />
<asp:TextBox ID="DashboardSuiteDescriptionTextArea" runat="server" />
