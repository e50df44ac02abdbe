<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.RuntimeError, SelleZo.Sequence.Runtime.Web.UI" %>
<html>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="ErrorHolder" runat="server" />
</form>
</body>
</html>
