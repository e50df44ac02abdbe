<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SsrsConnectionEditor, SelleZo.Sequence.Analytics.Design" %>
<asp:TextBox ID="SsrsConnectionNameTextBox" runat="server" />
<asp:CustomValidator ID="SsrsConnectionNameValidator" runat="server" ControlToValidate="SsrsConnectionNameTextBox" ErrorMessage="A connection with this name already exists." OnServerValidate="OnSsrsConnectionNameValidatorServerValidate" />
<asp:RequiredFieldValidator ID="SsrsConnectionNamteRequiredValidator" runat="server" ControlToValidate="SsrsConnectionNameTextBox" />
<asp:TextBox ID="SsrsUrlTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SsrsUrlRequiredValidator" runat="server" ControlToValidate="SsrsUrlTextBox" />
<asp:TextBox ID="DataSourceNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="DataSourceNameRequiredValidator" runat="server" ControlToValidate="DataSourceNameTextBox" />
<asp:DropDownList ID="CredentialTypeDropDownList" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:HiddenField ID="CredentialNameHidden" runat="server" />
<asp:CustomValidator ID="CredentialNameValidator" runat="server" ControlToValidate="CredentialNameTextBox" ValidateEmptyText="true" ErrorMessage="Enter the credential name." OnServerValidate="OnCredentialNameValidatorServerValidate" />
<asp:CustomValidator ID="CredentialNameLengthValidator" runat="server" ControlToValidate="CredentialNameTextBox" ErrorMessage="The credential name is too long." OnServerValidate="OnCredentialNameLengthValidatorServerValidate" />
<asp:Button ID="CredentialNameButton" runat="server" />
