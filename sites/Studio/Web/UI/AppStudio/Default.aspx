<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.Default, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<shell:ApplicationWindow ID="ApplicationWindow" runat="server" />
</form>
</body>
</html>
