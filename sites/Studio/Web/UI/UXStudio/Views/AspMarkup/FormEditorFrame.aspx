<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.FormEditorFrame, SelleZo.Sequence.UXStudio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="RadStyleSheetManagerPlaceHolder" runat="server" />
</form>
</body>
</html>
