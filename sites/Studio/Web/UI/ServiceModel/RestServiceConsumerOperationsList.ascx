<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerOperationsList, SelleZo.Sequence.Design" %>
<asp:GridView ID="OperationsGrid" OnRowDataBound="OnOperationsGridRowDataBound" OnRowDeleting="OnOperationsGridRowDeleting" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Button ID="EditOperationButton" runat="server" /><asp:ImageButton ID="DeleteOperationButton" CommandName="Delete" runat="server" /><asp:TextBox ID="OperationNameTextBox" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:LinkButton ID="AddNewOperationLinkButton" runat="server" />
<asp:HiddenField ID="ServiceDescriptionHidden" OnValueChanged="OnServiceDescriptionHiddenValueChanged" runat="server" />
<asp:CustomValidator ID="AnyOperationsAddedValidator" OnServerValidate="OnAnyOperationsAddedValidatorServerValidate" runat="server" />
