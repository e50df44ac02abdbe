<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.MoveGroupToGroup, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<obs12:OrganizationTree ID="organizationTree" runat="server" />
<sf:Button ID="OkButton" runat="server" />
<input type="button" id="btnCancel" runat="server" />
<asp:HiddenField ID="SelectedOrganizationIdHiddenField" runat="server" />
</form>
</body>
</html>
