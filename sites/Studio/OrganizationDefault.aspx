<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.OrganizationDefault, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="ui12" Namespace="SelleZo.Sequence.Design.Web.UI" Assembly="SelleZo.Sequence.Design" %>
<html>
<head id="Head2" runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<asp:Panel ID="treePanel" runat="server" />
<asp:Panel ID="searchPanel" runat="server" />
<asp:Panel ID="filterButtonPanel" runat="server" />
<input type="button" id="btnSearchFilter" runat="server" />
<sf:TextBox ID="searchTextBox" runat="server" />
<asp:Panel ID="searchButtonPanel" runat="server" />
<input type="button" id="searchButton" runat="server" />
<asp:Panel ID="menuItemGroups" runat="server" />
<asp:Panel ID="menuItemEmployees" runat="server" />
<ui12:OrganizationTree ID="organizationTree" runat="server" />
<asp:Panel ID="framePanel" runat="server" />
</form>
</body>
</html>
