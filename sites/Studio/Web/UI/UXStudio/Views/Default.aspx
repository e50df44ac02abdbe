<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.Default, SelleZo.Sequence.UXStudio" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<asp:PlaceHolder ID="WindowPlaceHolder" runat="server" />
</form>
</body>
</html>
