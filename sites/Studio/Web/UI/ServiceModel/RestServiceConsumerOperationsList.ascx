<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerOperationsList, SelleZo.Sequence.Design" %>
<asp:GridView ID="OperationsGrid" runat="server" />
<asp:LinkButton ID="AddNewOperationLinkButton" runat="server" />
<asp:HiddenField ID="ServiceDescriptionHidden" runat="server" />
<asp:CustomValidator ID="AnyOperationsAddedValidator" runat="server" />
