<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Xml.Schemas.XmlSchemaImportsEditor, SelleZo.Sequence.Design" %>
<asp:Panel ID="XmlSchemaImportsPanel" runat="server" />
<asp:Label ID="MainInstructionLabel" runat="server" />
<asp:Label ID="SecondaryInstructionLabel" runat="server" />
<asp:Repeater ID="SchemasRepeater" runat="server" />
<asp:HiddenField ID="AddNewSchemaHiddenField" runat="server" />
<asp:LinkButton ID="AddNewSchemaButton" runat="server" />
