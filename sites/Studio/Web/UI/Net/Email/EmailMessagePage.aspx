<%@ Page Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailMessagePage, SelleZo.Sequence.Net.Email.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
