<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.DelOrg, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table>
<tr><td id="header" runat="server"></td></tr>
</table>
</form>
</body>
</html>
