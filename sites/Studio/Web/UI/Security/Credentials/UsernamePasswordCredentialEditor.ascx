<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Credentials.UsernamePasswordCredentialEditor, SelleZo.Sequence.Design" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameCustomValidator" ControlToValidate="NameTextBox" runat="server" OnServerValidate="OnNameServerValidate" />
<asp:Label ID="UsernameLabel" runat="server" />
<asp:TextBox ID="UserNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="UsernameRequiredFieldValidator" ControlToValidate="UserNameTextBox" runat="server" />
<asp:Label ID="PasswordLabel" runat="server" />
<asp:TextBox ID="PasswordTextBox" runat="server" />
<asp:Label ID="ConfirmLabel" runat="server" />
<asp:TextBox ID="ConfirmTextBox" runat="server" />
<asp:HiddenField ID="CredentialId" runat="server" />
<asp:CompareValidator ID="PasswordCompareValidator" ControlToValidate="PasswordTextBox" runat="server" />
