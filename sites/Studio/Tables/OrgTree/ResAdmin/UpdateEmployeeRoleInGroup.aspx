<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.UpdateEmployeeRoleInGroup, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<rad:RadListView ID="RolesListView" runat="server" OnItemDataBound="RolesListViewItemDataBound"><ItemTemplate><asp:CheckBox ID="RoleCheckBox" runat="server" /><asp:HiddenField ID="RoleIdHidden" runat="server" /><asp:Panel ID="RoleWrapper" runat="server" /></ItemTemplate></rad:RadListView>
<asp:Label ID="HeaderLabel" runat="server" />
<asp:Label ID="RolesSelectionLabel" runat="server" />
<asp:UpdatePanel ID="ButtonsUpdatePanel" runat="server" />
<sf:Button ID="SaveRolesButton" runat="server" OnClick="SaveRolesButtonClick" /><asp:Label ID="SaveRolesButtonLabel" runat="server" />
<sf:Button ID="BackButton" runat="server" /><asp:Label ID="BackButtonLabel" runat="server" />
</form>
</body>
</html>
