<%@ Control Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.SAPConsumerEditor, SelleZo.Sequence.SAPConnector.Design" %>
<asp:GridView ID="DefinitionsGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Image ID="TypeImage" runat="server" /><asp:Literal ID="NameLiteral" runat="server" /><asp:Literal ID="DescriptionLiteral" runat="server" /><asp:Button ID="EditButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:HiddenField ID="NewDefinitionTypeHiddenField" runat="server" />
<asp:HiddenField ID="NewDefinitionNameHiddenField" runat="server" />
<asp:HiddenField ID="NewDefinitionDescriptionHiddenField" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" /><asp:CustomValidator ID="NameValidator" runat="server" ControlToValidate="NameTextBox" OnServerValidate="OnNameServerValidate" />
<asp:TextBox ID="ConnectionStringTextBox" runat="server" />
<asp:Button ID="ConnectionStringButton" runat="server" />
<asp:ObjectDataSource ID="DefinitionsGridViewDs" runat="server" />
<asp:LinkButton ID="AddDefinitionButton" runat="server" />
