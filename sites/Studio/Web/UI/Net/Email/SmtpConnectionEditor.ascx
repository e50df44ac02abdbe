<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionEditor, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" runat="server" />
<asp:CustomValidator ID="NameCustomValidator" runat="server" />
<asp:Label ID="ServerLabel" runat="server" />
<asp:TextBox ID="ServerTextBox" runat="server" />
<asp:RequiredFieldValidator ID="ServerRequiredFieldValidator" runat="server" />
<asp:Label ID="PortLabel" runat="server" />
<sf:NumericTextBox ID="PortTextBox" runat="server" />
<asp:RequiredFieldValidator ID="PortRequiredFieldValidator" runat="server" />
<asp:RangeValidator ID="PortRangeValidator" runat="server" />
<asp:Label ID="CredentialNameLabel" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:CheckBox ID="SslCheckBox" runat="server" />
