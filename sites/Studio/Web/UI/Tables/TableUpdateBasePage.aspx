<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Tables.TableUpdateBasePage, SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
