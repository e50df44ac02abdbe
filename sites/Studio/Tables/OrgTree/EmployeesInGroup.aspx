<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.EmployeesInGroup, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sf:Grid ID="EmployeesInGroupGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><sf:Button ID="EditEmployeeButton" runat="server" /><asp:Label ID="RolesLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<sf:DataSource ID="EmployeesInGroupDataSource" runat="server" />
</form>
</body>
</html>
