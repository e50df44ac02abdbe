<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.TablePermissions, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="TablePermissionGrid" Src="~/Web/UI/Security/TablePermissionGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="PermissionsGridPage" runat="server"><ContentTemplate><uc:TablePermissionGrid ID="TablePermissionGridControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
