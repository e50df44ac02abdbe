<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.WFCatContent, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="Form1" runat="server">
<asp:Table ID="CH0" runat="server" />
</form>
</body>
</html>
