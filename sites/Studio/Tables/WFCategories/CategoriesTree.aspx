<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.CategoriesTree, SelleZo.Sequence.Studio" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="Form1" runat="server">
<div id="IFrame1" runat="server"></div>
</form>
</body>
</html>
