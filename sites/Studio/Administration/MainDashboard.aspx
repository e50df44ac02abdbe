<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.MainDashboard, SelleZo.Sequence.Studio" %>
<html id="HtmlTag" runat="server">
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Repeater ID="commonTasksList" runat="server" OnItemDataBound="OnCommonTasksListItemDataBound"><ItemTemplate><div id="tileFrame" runat="server"><table><tr id="titleRow" runat="server"><td><asp:Image ID="categoryImage" runat="server" /><asp:Label ID="categoryLabel" runat="server" /></td></tr></table><table id="itemContainer" runat="server"></table><asp:Repeater ID="taskList" runat="server" OnItemDataBound="onTaskListItemDataBound"><ItemTemplate><asp:LinkButton ID="taskLink" runat="server" /><br /></ItemTemplate></asp:Repeater><asp:PlaceHolder ID="InformationPlaceHolder" runat="server" /></div></ItemTemplate></asp:Repeater>
<asp:ListView ID="viewOpertaions" runat="server" OnItemDataBound="onViewOpertaionsDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Image ID="categoryImage" runat="server" /><asp:Label ID="categoryLabel" runat="server" /><asp:Repeater ID="actionList" runat="server" /></ItemTemplate></asp:ListView>
</form>
</body>
</html>
