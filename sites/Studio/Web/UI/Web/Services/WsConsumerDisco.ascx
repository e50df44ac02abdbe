<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsConsumerDisco, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:TextBox ID="DiscoveryUrlTextBox" runat="server" />
<asp:Button ID="DiscoveryUrlButton" runat="server" />
<asp:CheckBox ID="UseCredentialsCheckBox" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
