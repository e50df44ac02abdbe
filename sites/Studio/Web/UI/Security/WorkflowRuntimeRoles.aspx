<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.WorkflowRuntimeRoles, SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="RolesPlaceholder" runat="server" />
</form>
</body>
</html>
