<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.SearchEmployee, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="Form1" runat="server">
<asp:Label ID="lblFieldList" runat="server" />
<asp:DropDownList ID="ddlFieldList" runat="server" />
<asp:Label ID="lblCriteria" runat="server" />
<asp:TextBox ID="txtCriteria" runat="server" />
<asp:CheckBox ID="chkCriteria" runat="server" />
<input type="submit" id="btnSend" runat="server" />
</form>
</body>
</html>
