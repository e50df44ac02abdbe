<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.WcfConsumerDisco, SelleZo.Sequence.Design" %>
<asp:TextBox ID="DiscoveryUrlTextBox" runat="server" />
<asp:CheckBox ID="UseCredentialsCheckBox" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:CustomValidator ID="CredentialNameValidator" ErrorMessage="A credential name is required." OnServerValidate="OnCredentialNameServerValidate" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:CheckBox ID="ApplyCustomConfigCheckBox" AutoPostBack="true" OnCheckedChanged="OnApplyCustomConfigCheckBoxChanged" runat="server" />
<asp:TextBox ID="CustomConfigContentHiddenField" runat="server" />
<asp:Button ID="ApplyCustomConfigButton" runat="server" />
<asp:Button ID="DiscoveryUrlButton" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameValidator" ControlToValidate="NameTextBox" ErrorMessage="A web service consumer of this name already exists." OnServerValidate="OnNameServerValidate" runat="server" />
<asp:TreeView ID="ServicesTreeView" runat="server" />
<asp:CheckBox ID="EnableRuntimeConfigCheckBox" runat="server" />
<asp:RadioButtonList ID="RuntimeConfigOptionsRadioButtonList" runat="server"><asp:ListItem Value="0" Text="Use the custom configuration" /><asp:ListItem Value="1" Text="Use the configuration file" /></asp:RadioButtonList>
<asp:CustomValidator ID="UseCustomConfigValidator" ControlToValidate="RuntimeConfigOptionsRadioButtonList" ErrorMessage="The custom configuration is required." OnServerValidate="OnUseCustomConfigServerValidate" runat="server" />
