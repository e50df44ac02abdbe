<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.ObsDefault, SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblDescription" runat="server" />
<asp:HyperLink ID="hlHere" runat="server" />
</form>
</body>
</html>
