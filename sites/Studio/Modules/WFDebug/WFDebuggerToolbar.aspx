<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.WFDebuggerToolbar, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
</form>
</body>
</html>
