<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.ShowComments, SelleZo.Sequence.Runtime.Web.UI" %>
<asp:Literal ID="DocumentTypeLiteral" runat="server" />
<html>
<head runat="server"><asp:Literal ID="IECompatModeLiteral" runat="server" /></head>
<body>
<form runat="server"></form>
</body>
</html>
