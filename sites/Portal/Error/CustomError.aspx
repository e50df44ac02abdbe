<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Error.CustomError, SelleZo.Sequence.Runtime.Web.UI" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body id="bodyTag" runat="server">
<form id="form1" runat="server">
<asp:Label ID="errorTitle" runat="server" />
<asp:Label ID="error" runat="server" />
<asp:HyperLink ID="goToHomePage" runat="server" NavigateUrl="~/Default.aspx" />
</form>
</body>
</html>
