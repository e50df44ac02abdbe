<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.AccessDenied, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<div id="Message" runat="server"></div>
</form>
</body>
</html>
