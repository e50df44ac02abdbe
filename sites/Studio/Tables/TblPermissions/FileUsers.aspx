<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.TblPermissions.FileUsers, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form" runat="server">
<table>
<tr><td id="topTableTdLeft" runat="server"></td></tr>
</table>
<div id="groupTable" runat="server"></div>
<div id="userTable" runat="server"></div>
<input type="button" id="AddButton" runat="server" />
<input type="button" id="CloseButton" runat="server" />
</form>
</body>
</html>
