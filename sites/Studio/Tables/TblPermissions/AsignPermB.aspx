<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.TblPermissions.AsignPermB, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="frmPerm" runat="server">
</form>
</body>
</html>
