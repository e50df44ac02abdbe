<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.AddOrg, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="AddOrgform" runat="server">
<table id="AddOrgTable" runat="server"></table>
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:Label ID="lblAddress" runat="server" />
<asp:TextBox ID="txtAddress" runat="server" />
<asp:Label ID="lblPhone" runat="server" />
<asp:TextBox ID="txtPhone" runat="server" />
<asp:Label ID="lblPriority" runat="server" />
<asp:TextBox ID="txtPriority" runat="server" />
<asp:Label ID="lblCode" runat="server" />
<asp:TextBox ID="txtCode" runat="server" />
<asp:Label ID="lblDate" runat="server" />
<asp:TextBox ID="txtDate" runat="server" />
<asp:Label ID="lblOrganizationUnit" runat="server" />
<asp:CheckBox ID="chkOrganizationUnit" runat="server" />
<asp:Label ID="lblMailbox" runat="server" />
<asp:TextBox ID="txtMailbox" runat="server" />
<asp:Label ID="lblInheritPerms" runat="server" />
<asp:CheckBox ID="chkInheritPerms" runat="server" />
<asp:Label ID="lblCalendar" runat="server" />
<asp:DropDownList ID="cmbCalendar" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<input type="reset" id="btnReset" runat="server" />
</form>
</body>
</html>
