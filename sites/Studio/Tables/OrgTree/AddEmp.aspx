<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.AddEmp, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="frmAddEmp" runat="server">
<table>
<tr><td id="headerTop" runat="server"></td><td id="headerRole" runat="server"></td><td id="groupManager" runat="server"></td></tr>
</table>
<select id="listbox6" runat="server"></select>
<input type="button" id="addEmp" runat="server" />
<input type="button" id="close" runat="server" />
</form>
</body>
</html>
