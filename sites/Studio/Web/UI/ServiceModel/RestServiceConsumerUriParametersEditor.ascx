<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerUriParametersEditor, SelleZo.Sequence.Design" %>
<asp:GridView ID="UriParametersGridView" runat="server" />
