<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.FileWriterActivityDefinition, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="FileNameLabel" runat="server" />
<asp:Label ID="FileNameDescriptionLabel" runat="server" />
<asp:TextBox ID="FileNameTextBox" runat="server" />
<asp:Button ID="FileNameButton" runat="server" />
<asp:Label ID="FileTypeLabel" runat="server" />
<rad:RadComboBox ID="FileTypeComboBox" runat="server" />
<asp:RequiredFieldValidator ID="FileTypeRequiredFieldValidator" runat="server" ControlToValidate="FileTypeComboBox" />
<asp:Label ID="FileTypeValueLabel" runat="server" />
