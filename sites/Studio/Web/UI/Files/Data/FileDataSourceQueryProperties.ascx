<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceQueryProperties, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:UpdatePanel ID="PropertiesUpdatePanel" runat="server" />
<asp:Label ID="QueryNameLabel" runat="server" />
<asp:TextBox ID="QueryNameTextBox" runat="server" />
<asp:CustomValidator ID="AllowedCharactersValidator" runat="server" />
<asp:CustomValidator ID="ExistingQueryNameValidator" runat="server" />
<asp:Label ID="FileConnectionNameLabel" runat="server" />
<asp:Label ID="FileConnectionNameValueLabel" runat="server" />
<asp:Label ID="SourcePathLabel" runat="server" />
<asp:TextBox ID="SourcePathTextBox" runat="server" />
<asp:Button ID="SourcePathButton" runat="server" />
<asp:Label ID="FileNameLabel" runat="server" />
<asp:Label ID="FileNameDescriptionLabel" runat="server" />
<asp:TextBox ID="FileNameTextBox" runat="server" />
<asp:Button ID="FileNameButton" runat="server" />
<asp:Label ID="FileTypeLabel" runat="server" />
<rad:RadComboBox ID="FileTypeComboBox" runat="server"><Items><rad:RadComboBoxItem Text="CSV" Value="Csv" /><rad:RadComboBoxItem Text="Open Xml" Value="OpenXml" /></Items></rad:RadComboBox>
<asp:RequiredFieldValidator ID="FileTypeRequiredFieldValidator" runat="server" ControlToValidate="FileTypeComboBox" />
<asp:Label ID="FileTypeValueLabel" runat="server" />
