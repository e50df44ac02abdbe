<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.CsvFileDataSourceFieldsEditor, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="FieldsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadNumericTextBox ID="SourceOrderTextBox" runat="server" /><rad:RadNumericTextBox ID="FieldWidthTextBox" runat="server" /><asp:TextBox ID="AdvancedOptionTextBox" runat="server" /><asp:HiddenField ID="AdvancedOptionsObjectHiddenField" runat="server" /><asp:Button ID="AdvancedOptionButton" runat="server" /><rad:RadComboBox ID="FieldTypeComboBox" runat="server" /><rad:RadTextBox ID="NameTextBox" runat="server" /><rad:RadCheckBox ID="IsNullableCheckBox" runat="server" /><asp:RequiredFieldValidator ID="NameValidator" runat="server" ControlToValidate="NameTextBox" /><asp:RequiredFieldValidator ID="SourceOrderRequiredFieldValidator" runat="server" ControlToValidate="SourceOrderTextBox" /><asp:RequiredFieldValidator ID="FieldTypeValidator" runat="server" ControlToValidate="FieldTypeComboBox" /><asp:RequiredFieldValidator ID="FieldWidthValidator" runat="server" ControlToValidate="FieldWidthTextBox" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Label ID="SourceOrderDescription" runat="server" />
<asp:CustomValidator ID="UniqueFieldValidator" runat="server" />
<asp:Button ID="UpButton" runat="server" />
<asp:Button ID="DownButton" runat="server" />
<asp:Button ID="DeleteButton" runat="server" />
<rad:RadButton ID="AddFieldButton" runat="server" />
