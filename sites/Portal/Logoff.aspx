<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Logoff, SelleZo.Sequence.Runtime.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<div id="Message" runat="server"></div>
</body>
</html>
