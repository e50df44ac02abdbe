<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.DeleteCategory, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td id="header" runat="server"></td></tr>
</table>
</form>
</body>
</html>
