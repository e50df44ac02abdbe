<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.EmpRolePerGroup, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="Form1" runat="server">
<table>
<tr><td id="HeaderCell" runat="server"></td><td id="employeeName" runat="server"></td><td id="role" runat="server"></td></tr>
</table>
<div id="updateEmp" runat="server"></div>
<input type="text" id="employee" runat="server" />
<input type="text" id="textbox6" runat="server" />
<input type="button" id="Browse6" runat="server" />
<asp:ListBox ID="listbox6" runat="server" />
<asp:DropDownList ID="empTitle" runat="server" />
<asp:ListBox ID="AdminEmp" runat="server" />
<asp:Button ID="OK" runat="server" />
<input type="button" id="Back" runat="server" />
<asp:TextBox ID="pagen" runat="server" />
</form>
</body>
</html>
