<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.MainDashboard, SelleZo.Sequence.Studio" %>
<html id="HtmlTag" runat="server">
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Repeater ID="commonTasksList" runat="server"><ItemTemplate><div id="tileFrame" runat="server"></div><table><tr id="titleRow" runat="server"><td></td></tr></table><table id="itemContainer" runat="server"></table><asp:Label ID="categoryLabel" runat="server" /><asp:Image ID="categoryImage" runat="server" /><asp:Repeater ID="taskList" runat="server" /><asp:PlaceHolder ID="InformationPlaceHolder" runat="server" /><asp:LinkButton ID="taskLink" runat="server" /><asp:Repeater ID="actionList" runat="server" /></ItemTemplate></asp:Repeater>
</form>
</body>
</html>
