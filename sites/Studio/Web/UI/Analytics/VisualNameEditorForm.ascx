<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.VisualNameEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="VisualNameLabel" runat="server" />
<rad:RadTextBox ID="VisualNameRadTextBox" runat="server" AutoPostBack="true" OnTextChanged="OnVisualNameRadTextBoxTextChanged" />
<asp:RequiredFieldValidator ID="VisualNameRequiredValidator" runat="server" ControlToValidate="VisualNameRadTextBox" ValidationGroup="VisualName" />
<asp:CustomValidator ID="UniqueVisualNameValidator" runat="server" ControlToValidate="VisualNameRadTextBox" ValidationGroup="VisualName" ErrorMessage="Visual name must be unique" OnServerValidate="OnUniqueVisualNameValidatorServerValidate" />
<asp:CustomValidator ID="VisualNameMaxLengthValidator" runat="server" ControlToValidate="VisualNameRadTextBox" ValidationGroup="VisualName" ErrorMessage="Visual name should be 50 characters at most." OnServerValidate="OnVisualNameMaxLengthValidatorServerValidate" />
<asp:CustomValidator ID="VisualNameRegExCustomValidator" runat="server" ControlToValidate="VisualNameRadTextBox" ValidationGroup="VisualName" ErrorMessage="The name must start with a letter and hold only letters, digits and spaces." OnServerValidate="OnVisualNameRegExCustomValidatorServerValidate" />
