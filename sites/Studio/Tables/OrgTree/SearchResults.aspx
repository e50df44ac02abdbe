<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.SearchResults, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="frmLinks" runat="server">
<sd:GridView ID="gvGroupLinks" runat="server" DataSourceID="dataSource" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnRowDataBound="gvGroupLinks_RowDataBound" OnPageIndexChanging="gvGroupLinks_PagerIndexChanging"><Columns><asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnGoToGroup" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:Label ID="lblTitle" runat="server" />
<asp:ObjectDataSource ID="dataSource" runat="server" TypeName="SelleZo.Sequence.Studio.Tables.OrgTree.SearchResults+SearchResultsDataSource, SelleZo.Sequence.Studio" SelectMethod="GetView" SelectCountMethod="GetRowsCount" EnablePaging="true" StartRowIndexParameterName="startIndex" MaximumRowsParameterName="pageSize" OnObjectCreating="dataSource_ObjectCreating"><SelectParameters><asp:QueryStringParameter Name="search" QueryStringField="SearchStr" Type="String" DefaultValue="" /><asp:QueryStringParameter Name="mode" QueryStringField="Mode" Type="Int32" DefaultValue="0" /></SelectParameters></asp:ObjectDataSource>
</form>
</body>
</html>
