<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.CustomError.Security_Error, SelleZo.Sequence.Studio" %>
<html id="HtmlTag" runat="server">
<body>
<form id="Form2" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblSubTitle" runat="server" />
<asp:Label ID="lblDetailsTitle" runat="server" />
</form>
</body>
</html>
