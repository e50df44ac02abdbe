<%@ Page Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.QuickWatch, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
</form>
</body>
</html>
