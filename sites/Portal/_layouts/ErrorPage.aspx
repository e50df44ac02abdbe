<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.ErrorPage, SelleZo.Sequence.Runtime.Web.UI" %>
<html>
<body>
<form id="form1" runat="server">
<asp:Image ID="imgError" runat="server" />
<asp:Label ID="lblMessage" runat="server" />
</form>
</body>
</html>
