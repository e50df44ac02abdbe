<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.EmployeesInGroup, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sf:Grid ID="EmployeesInGroupGrid" runat="server" />
<sf:DataSource ID="EmployeesInGroupDataSource" runat="server" />
</form>
</body>
</html>
