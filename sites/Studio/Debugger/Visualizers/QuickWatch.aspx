<%@ Page Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.QuickWatch, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="controls10" Namespace="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls" Assembly="SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="uc" TagName="QuickWatchRibbon" Src="~/Debugger/Visualizers/QuickWatchRibbon.ascx" %>
<%@ Register TagPrefix="uc" TagName="QuickWatchObjectView" Src="~/Debugger/Visualizers/QuickWatchObjectView.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<uc:QuickWatchRibbon ID="Ribbon" runat="server" />
<controls10:QuickWatchExpressionLoader ID="ExpressionLoader" runat="server" />
<uc:QuickWatchObjectView ID="ObjectView" runat="server" />
</form>
</body>
</html>
