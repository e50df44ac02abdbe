<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.TreeAction, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:Table ID="table" runat="server" />
</form>
</body>
</html>
