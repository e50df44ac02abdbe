<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.Search, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="cmbSearch" runat="server" />
<input type="text" id="txtName" runat="server" />
<input type="submit" id="btnSearch" runat="server" />
<asp:TextBox ID="txtSearch" runat="server" />
</form>
</body>
</html>
