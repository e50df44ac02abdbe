<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.GroupWorkflowPermission, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadGrid ID="GroupPermissionsGrid" runat="server" />
<rad:RadButton ID="CloseButton" runat="server" />
</form>
</body>
</html>
