<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.AsignPermB, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="frmPerm" runat="server">
<table>
<tr><td id="TitleTd" runat="server"></td><td id="ItemTd" runat="server"></td><td id="NameTd" runat="server"></td><td id="PermissionTd" runat="server"></td><td id="PublicTd" runat="server"></td><td id="CascodeTd" runat="server"></td><td id="CascadeTd" runat="server"></td></tr>
</table>
<asp:DropDownList ID="Perm" runat="server" />
<input type="checkbox" id="chkSub" runat="server" />
<asp:DropDownList ID="Cascade" runat="server" />
<input type="hidden" id="Update" runat="server" />
<asp:Button ID="ContinueBtn" runat="server" OnClick="ContinueBtn_Click" />
<input type="button" id="CancelBtn" runat="server" />
</form>
</body>
</html>
