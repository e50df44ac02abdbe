<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourcePropertiesEditor, SelleZo.Sequence.Files.Data.Design" %>
<asp:PlaceHolder ID="PropertiesPlaceHolder" runat="server" />
