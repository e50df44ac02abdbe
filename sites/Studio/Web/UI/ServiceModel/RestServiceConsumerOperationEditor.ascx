<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerOperationEditor, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:DropDownList ID="MethodDropDownList" runat="server" />
<asp:TextBox ID="UriTemplateTextBox" runat="server" />
