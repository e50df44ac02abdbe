<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.OrgTree, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<div id="IFrameSearch" runat="server"></div>
<div id="IFrameTree" runat="server"></div>
</form>
</body>
</html>
