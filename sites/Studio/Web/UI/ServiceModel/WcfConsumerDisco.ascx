<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.WcfConsumerDisco, SelleZo.Sequence.Design" %>
<asp:TextBox ID="DiscoveryUrlTextBox" runat="server" />
<asp:CheckBox ID="UseCredentialsCheckBox" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:CheckBox ID="ApplyCustomConfigCheckBox" runat="server" />
<asp:TextBox ID="CustomConfigContentHiddenField" runat="server" />
<asp:Button ID="ApplyCustomConfigButton" runat="server" />
<asp:Button ID="DiscoveryUrlButton" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:TreeView ID="ServicesTreeView" runat="server" />
<asp:CheckBox ID="EnableRuntimeConfigCheckBox" runat="server" />
<asp:RadioButtonList ID="RuntimeConfigOptionsRadioButtonList" runat="server" />
