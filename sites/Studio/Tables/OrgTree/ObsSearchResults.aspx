<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ObsSearchResults, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sf:Grid ID="SearchResultsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="lblNoRecords" runat="server" /><asp:LinkButton ID="lbtnGoToGroup" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:ObjectDataSource ID="dataSource" runat="server" />
</form>
</body>
</html>
