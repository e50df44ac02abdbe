<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Tables.QueryEditRow, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<asp:DetailsView ID="dvEditQuery" runat="server" DataSourceID="dsTableDataSource" AutoGenerateRows="false" OnDataBound="dvEditQuery_DataBound" />
<sf:AjaxManager ID="ajaxManager" runat="server" />
<sx:DataManagerControl ID="dmDataManager" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<sf:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<sf:Button ID="btnClose" runat="server" />
<sf:DataSource ID="dsTableDataSource" runat="server" />
</form>
</body>
</html>
