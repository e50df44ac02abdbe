<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.ObsDefault, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblDescription" runat="server" />
<asp:HyperLink ID="hlHere" runat="server" />
</form>
</body>
</html>
