<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailTemplateEditor, SelleZo.Sequence.Net.Email.Design" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" runat="server" ControlToValidate="NameTextBox" />
<asp:Label ID="TemplateLabel" runat="server" />
<asp:TextBox ID="TemplateTextBox" runat="server" />
<asp:RequiredFieldValidator ID="TemplateRequiredFieldValidator" runat="server" ControlToValidate="TemplateTextBox" />
