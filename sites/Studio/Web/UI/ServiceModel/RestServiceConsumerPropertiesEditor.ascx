<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerPropertiesEditor, SelleZo.Sequence.Design" %>
<asp:Repeater ID="SchemasRepeater" OnItemDataBound="OnSchemasRepeaterItemDataBound" OnItemCommand="OnSchemasRepeaterItemCommand" runat="server"><ItemTemplate><asp:TextBox ID="SchemaNamespaceTextBox" ReadOnly="true" runat="server" /><asp:Button ID="SchemaEditButton" Text="Edit" runat="server" /><asp:LinkButton ID="SchemaDeleteButton" CommandName="Delete" Text="Delete" runat="server" /><asp:HiddenField ID="SchemaXmlHidden" OnValueChanged="OnSchemaXmlHiddenValueChanged" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Label ID="BaseUrlLabel" runat="server" />
<asp:TextBox ID="BaseUrlTextBox" OnTextChanged="OnBaseUrlTextBoxTextChanged" runat="server" />
<asp:RequiredFieldValidator ID="BaseUrlTextBoxRequiredValidator" ControlToValidate="BaseUrlTextBox" runat="server" />
<asp:Label ID="UseCredentialLabel" runat="server" />
<asp:CheckBox ID="UseCredentialsCheckBox" runat="server" />
<asp:Label ID="CredentialTypeLabel" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:Label ID="CredentialNameLabel" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:CustomValidator ID="CredentialsNameRequired" OnServerValidate="OnCredentialsNameRequiredServerValidate" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:Label ID="CustomConfigLabel" runat="server" />
<asp:CheckBox ID="ApplyCustomConfigurationCheckBox" runat="server" />
<asp:TextBox ID="CustomConfigHidden" runat="server" />
<asp:Button ID="ApplyCustomConfigButton" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" OnTextChanged="OnNameTextBoxTextChanged" runat="server" />
<asp:HiddenField ID="CurrentNameHidden" runat="server" />
<asp:RequiredFieldValidator ID="NameTextBoxRequiredValidator" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameTextBoxNameExistsValidator" ControlToValidate="NameTextBox" OnServerValidate="OnNameTextBoxNameExistsValidatorServerValidate" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" ControlToValidate="NameTextBox" runat="server" />
<asp:Label ID="SchemasLabel" runat="server" />
<asp:HiddenField ID="AddNewSchemaHidden" OnValueChanged="OnAddNewSchemaHiddenValueChanged" runat="server" />
<asp:LinkButton ID="AddNewEmptySchemaLinkButton" runat="server" />
