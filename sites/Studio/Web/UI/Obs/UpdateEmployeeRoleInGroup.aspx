<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.UpdateEmployeeRoleInGroup, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="form1" runat="server">
<rad:RadListView ID="RolesListView" runat="server" OnItemDataBound="RolesListViewItemDataBound"><ItemTemplate><asp:Panel ID="RoleWrapper" runat="server"><asp:CheckBox ID="RoleCheckBox" runat="server" /><asp:HiddenField ID="RoleIdHidden" runat="server" /></asp:Panel></ItemTemplate></rad:RadListView>
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Label ID="HeaderLabel" runat="server" />
<asp:Label ID="RolesSelectionLabel" runat="server" />
<asp:UpdatePanel ID="ButtonsUpdatePanel" runat="server" />
<sf:Button ID="BackButton" runat="server"><ContentTemplate><asp:Label ID="BackButtonLabel" runat="server" /></ContentTemplate></sf:Button>
<sf:Button ID="SaveRolesButton" runat="server" OnClick="SaveRolesButtonClick"><ContentTemplate><asp:Label ID="SaveRolesButtonLabel" runat="server" /></ContentTemplate></sf:Button>
</form>
</body>
</html>
