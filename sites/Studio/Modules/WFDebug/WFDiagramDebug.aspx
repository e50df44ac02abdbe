<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.WFDiagramDebug, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="DocumentTypeLiteral" runat="server" />
<asp:Literal ID="IECompatModeLiteral" runat="server" />
<input type="hidden" id="hdDisplayMode" runat="server" />
</form>
</body>
</html>
