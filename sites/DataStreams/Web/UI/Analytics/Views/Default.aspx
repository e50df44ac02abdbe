<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Default, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="DashboardForm" runat="server">
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<asp:PlaceHolder ID="WindowPlaceHolder" runat="server" />
</form>
</body>
</html>
