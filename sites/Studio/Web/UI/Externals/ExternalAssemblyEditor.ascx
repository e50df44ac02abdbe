<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Externals.ExternalAssemblyEditor, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" /><asp:CustomValidator ID="UniqueNameValidator" runat="server" ControlToValidate="NameTextBox" ErrorMessage="An external assembly of this name exists." OnServerValidate="OnNameServerValidate" />
<asp:FileUpload ID="AssemblyFileUpload" runat="server" />
<asp:Label ID="FileNameLabel" runat="server" />
