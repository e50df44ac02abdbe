<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardRenameForm, SelleZo.Sequence.Analytics.Design" %>
<asp:TextBox ID="DashboardNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="DashboardNameRequiredFieldValidator" runat="server" ControlToValidate="DashboardNameTextBox" />
<asp:CustomValidator ID="DashboardNameUniqueValidator" runat="server" ControlToValidate="DashboardNameTextBox" ErrorMessage="A dashboard with this name already exists." OnServerValidate="OnDashboardNameUniqueValidatorServerValidate" />
<asp:CustomValidator ID="DashboardNameRegExValidator" runat="server" ControlToValidate="DashboardNameTextBox" ErrorMessage="The name must start with a letter and hold only letters, digits and spaces." OnServerValidate="OnDashboardNameRegExValidatorServerValidate" />
<asp:Label ID="Label1" runat="server" />
