<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.AssignRoles, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="Form1" runat="server">
<table>
<tr><td id="headerTable" runat="server"></td></tr>
</table>
<asp:DataGrid ID="groupRoles" runat="server" AutoGenerateColumns="false"><Columns><asp:BoundColumn DataField="Id" /><asp:BoundColumn DataField="DisplayName" /><asp:BoundColumn DataField="RoleInGroup" /><asp:TemplateColumn><ItemTemplate><img id="update" runat="server" /></ItemTemplate></asp:TemplateColumn><asp:TemplateColumn><ItemTemplate><asp:ImageButton ID="removeRole" runat="server" OnClick="OnDeleteButtonClick" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<asp:Button ID="addRole" runat="server" />
</form>
</body>
</html>
