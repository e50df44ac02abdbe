<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.DebuggerMainFrame, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<div id="frmToolbar" runat="server"></div>
<div id="debuggerFrameset" runat="server"></div>
<div id="frmDiagram" runat="server"></div>
<div id="frmProperties" runat="server"></div>
</form>
</body>
</html>
