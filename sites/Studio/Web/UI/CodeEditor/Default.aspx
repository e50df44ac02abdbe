<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.Default, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="codeedit11" Namespace="SelleZo.Sequence.Design.Web.UI.CodeEditor" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<codeedit11:CodeTextBox ID="CodeTextBox1" runat="server" />
</form>
</body>
</html>
