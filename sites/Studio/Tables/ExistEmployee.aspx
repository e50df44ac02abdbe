<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.ExistEmployee, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="Form1" runat="server">
<asp:Label ID="lblEmployeeName" runat="server" />
</form>
</body>
</html>
