<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DataStreamDeploymentManagement, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><asp:LinkButton ID="lbtnCreateCopy" runat="server" /><asp:LinkButton ID="lbtnRestore" runat="server" /><asp:LinkButton ID="lbtnManageSaved" runat="server" /><asp:LinkButton ID="lbtnCreatePackage" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
