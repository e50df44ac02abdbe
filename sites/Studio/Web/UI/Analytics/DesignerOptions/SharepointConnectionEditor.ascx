<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SharepointConnectionEditor, SelleZo.Sequence.Analytics.Design" %>
<asp:TextBox ID="SharepointConnectionNameTextBox" runat="server" />
<asp:CustomValidator ID="SharepointConnectionNameValidator" runat="server" ControlToValidate="SharepointConnectionNameTextBox" ErrorMessage="A connection with this name already exists." OnServerValidate="OnSharepointConnectionNameValidatorServerValidate" />
<asp:RequiredFieldValidator ID="SharepointConnectionRequiredValidator" runat="server" ControlToValidate="SharepointConnectionNameTextBox" />
<asp:TextBox ID="SharepointConnectionUrlTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SharepointUrlRequiredValidator" runat="server" ControlToValidate="SharepointConnectionUrlTextBox" />
<asp:TextBox ID="SharepointConnectionListNameTextBox" runat="server" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:HiddenField ID="CredentialNameHidden" runat="server" />
<asp:CustomValidator ID="CrednetialNameValidator" runat="server" ControlToValidate="CredentialNameTextBox" ValidateEmptyText="true" ErrorMessage="Enter the credential name." OnServerValidate="OnCrednetialNameValidatorServerValidate" />
<asp:CustomValidator ID="CredentialNameLengthValidator" runat="server" ControlToValidate="CredentialNameTextBox" ErrorMessage="The credential name is too long." OnServerValidate="OnCredentialNameLengthValidatorServerValidate" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:CheckBox ID="SharepointConnectionRemoteCheckbox" runat="server" />
