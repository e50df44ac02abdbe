<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.FileWriterPropertiesEditor, SelleZo.Sequence.Files.Data.Design" %>
<asp:PlaceHolder ID="PropertiesPlaceHolder" runat="server" />
