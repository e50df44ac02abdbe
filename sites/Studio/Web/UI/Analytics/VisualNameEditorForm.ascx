<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.VisualNameEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="VisualNameLabel" runat="server" />
<rad:RadTextBox ID="VisualNameRadTextBox" runat="server" />
<asp:RequiredFieldValidator ID="VisualNameRequiredValidator" runat="server" ControlToValidate="VisualNameRadTextBox" />
<asp:CustomValidator ID="UniqueVisualNameValidator" runat="server" ControlToValidate="VisualNameRadTextBox" />
<asp:CustomValidator ID="VisualNameMaxLengthValidator" runat="server" ControlToValidate="VisualNameRadTextBox" />
<asp:CustomValidator ID="VisualNameRegExCustomValidator" runat="server" ControlToValidate="VisualNameRadTextBox" />
