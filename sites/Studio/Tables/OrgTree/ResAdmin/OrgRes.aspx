<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.OrgRes, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="form1" runat="server">
<table>
<tr><td id="headerTable" runat="server"></td></tr>
</table>
<div id="groupManagerTable" runat="server"></div>
<input type="button" id="addAdmin" runat="server" />
<div id="workFlowTable" runat="server"></div>
<input type="button" id="addWorkFlow" runat="server" />
</form>
</body>
</html>
