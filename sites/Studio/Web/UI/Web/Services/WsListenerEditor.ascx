<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsListenerEditor, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:TextBox ID="DiscoveryUrlTextBox" runat="server" />
<asp:Button ID="DiscoveryUrlButton" runat="server" />
<asp:CheckBox ID="UseCredentialsCheckBox" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:TextBox ID="UrlTextBox" runat="server" />
<asp:CheckBox ID="LocalServerCheckBox" runat="server" />
<asp:CheckBox ID="RemoteServerCheckBox" runat="server" />
