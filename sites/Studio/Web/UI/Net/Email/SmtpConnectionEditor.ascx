<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionEditor, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" runat="server" ControlToValidate="NameTextBox" />
<asp:CustomValidator ID="NameCustomValidator" runat="server" />
<asp:Label ID="ServerLabel" runat="server" />
<asp:TextBox ID="ServerTextBox" runat="server" />
<asp:RequiredFieldValidator ID="ServerRequiredFieldValidator" runat="server" ControlToValidate="ServerTextBox" />
<asp:Label ID="PortLabel" runat="server" />
<sf:NumericTextBox ID="PortTextBox" runat="server" />
<asp:RequiredFieldValidator ID="PortRequiredFieldValidator" runat="server" ControlToValidate="PortTextBox" />
<asp:RangeValidator ID="PortRangeValidator" runat="server" ControlToValidate="PortTextBox" Type="Integer" MinimumValue="1" MaximumValue="65535" />
<asp:Label ID="CredentialNameLabel" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:CheckBox ID="SslCheckBox" runat="server" />
