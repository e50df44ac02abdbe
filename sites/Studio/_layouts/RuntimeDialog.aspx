<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio._layouts.RuntimeDialog, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sq" Namespace="SelleZo.Sequence.Client.Web.UI.Controls" Assembly="SelleZo.Sequence.Client.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<asp:Literal ID="DocTypeLiteral" runat="server" />
<asp:Literal ID="IECompatModeLiteral" runat="server" />
<sq:AjaxManagerAdapter ID="ajaxManager" runat="server" />
</form>
</body>
</html>
