<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.SolutionDeploymentPackageValidation, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DeploymentPackageValidationControl" Src="~/Web/UI/Deployment/DeploymentPackageValidationControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SolutionValidationPage" runat="server"><ContentTemplate><uc:DeploymentPackageValidationControl ID="deploymentPackageValidationControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
