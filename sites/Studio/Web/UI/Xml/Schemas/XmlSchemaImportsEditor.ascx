<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Xml.Schemas.XmlSchemaImportsEditor, SelleZo.Sequence.Design" %>
<asp:Repeater ID="SchemasRepeater" runat="server"><ItemTemplate><asp:TextBox ID="SchemaNameTextBox" runat="server" /><asp:Button ID="SchemaEditButton" runat="server" /><asp:HiddenField ID="SchemaXmlHiddenField" runat="server" /><asp:HiddenField ID="SchemaIndexHiddenField" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Panel ID="XmlSchemaImportsPanel" runat="server" />
<asp:Label ID="MainInstructionLabel" runat="server" />
<asp:Label ID="SecondaryInstructionLabel" runat="server" />
<asp:HiddenField ID="AddNewSchemaHiddenField" runat="server" />
<asp:LinkButton ID="AddNewSchemaButton" runat="server" />
