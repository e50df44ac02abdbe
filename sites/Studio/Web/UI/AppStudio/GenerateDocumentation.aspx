<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.GenerateDocumentation, SelleZo.Sequence.AppStudio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
