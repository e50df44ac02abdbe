<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.TreeAction, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Table ID="table" runat="server" />
</form>
</body>
</html>
