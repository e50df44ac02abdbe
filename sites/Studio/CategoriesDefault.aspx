<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.CategoriesDefault, SelleZo.Sequence.Studio" %>
<html>
<head id="Head2" runat="server"></head>
<body>
<form id="form1" runat="server">
<table id="frameTable" runat="server"></table>
</form>
</body>
</html>
