<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.TblPermissions.UserTree, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table>
<tr><td id="PermissionAssignmentforTable" runat="server"></td><td id="msg1" runat="server"></td></tr>
</table>
<asp:DropDownList ID="SelectClass" runat="server" />
<asp:ListBox ID="listbox6" runat="server" />
<asp:ListBox ID="SelectDept" runat="server" />
<asp:ListBox ID="selectOrg" runat="server" />
<asp:DropDownList ID="Perm" runat="server" />
<input type="button" id="ButClose" runat="server" />
<asp:Button ID="ButUpdate" runat="server" />
<input type="hidden" id="selectedSomething" runat="server" />
</form>
</body>
</html>
