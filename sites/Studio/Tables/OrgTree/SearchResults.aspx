<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.SearchResults, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="frmLinks" runat="server">
<sd:GridView ID="gvGroupLinks" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnGoToGroup" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:Label ID="lblTitle" runat="server" />
<asp:ObjectDataSource ID="dataSource" runat="server" />
</form>
</body>
</html>
