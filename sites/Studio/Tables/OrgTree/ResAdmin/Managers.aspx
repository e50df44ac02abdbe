<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.Managers, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="frmAddEmp" runat="server">
<table>
<tr><td id="tdHeader" runat="server"></td><td id="lTd" runat="server"></td><td id="rTd" runat="server"></td></tr>
</table>
<asp:ListBox ID="listbox6" runat="server" />
<asp:ListBox ID="AdminEmp" runat="server" />
<input type="button" id="BtnOK" runat="server" />
<asp:TextBox ID="something" runat="server" />
<asp:TextBox ID="something2" runat="server" />
<asp:TextBox ID="pagen" runat="server" />
<asp:TextBox ID="txtHidden" runat="server" />
<asp:Button ID="AddEmp" runat="server" OnClick="AddEmp_Click" />
</form>
</body>
</html>
