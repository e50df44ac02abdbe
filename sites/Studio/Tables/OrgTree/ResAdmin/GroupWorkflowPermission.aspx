<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.GroupWorkflowPermission, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadGrid ID="GroupPermissionsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadButton ID="EditPermissionsButton" runat="server" /><asp:HyperLink ID="AddPermissionHyperLink" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<rad:RadButton ID="CloseButton" runat="server" />
</form>
</body>
</html>
