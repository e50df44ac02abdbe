<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.FormMarkupFrame, SelleZo.Sequence.UXStudio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="UserOptionsLiteral" runat="server" />
</form>
</body>
</html>
