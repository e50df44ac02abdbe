<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.CustomError.Custom_Error, SelleZo.Sequence.Studio" %>
<html id="HtmlTag" runat="server">
<body>
<form id="Form1" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblSubTitle" runat="server" />
<asp:Label ID="lblDetailsTitle" runat="server" />
<asp:Label ID="lblDetails" runat="server" />
</form>
</body>
</html>
