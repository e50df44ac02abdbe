<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.HandleEmployee, SelleZo.Sequence.Studio" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="Form1" runat="server">
</form>
</body>
</html>
