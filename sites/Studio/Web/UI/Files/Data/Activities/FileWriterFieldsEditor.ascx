<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.FileWriterFieldsEditor, SelleZo.Sequence.Files.Data.Design" %>
<asp:UpdatePanel ID="FileDataSourceFieldsUpdatePanel" runat="server" />
<asp:PlaceHolder ID="FieldsPlaceHolder" runat="server" />
