<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Default, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<rad:RadWindow ID="FormDesignHelperWindow" runat="server" />
<asp:PlaceHolder ID="WindowPlaceHolder" runat="server" />
</form>
</body>
</html>
