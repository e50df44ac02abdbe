<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.MasterWorkflowDefinitionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MasterWorkflowDefinition" Src="~/Web/UI/Solutions/MasterWorkflowDefinition.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:MasterWorkflowDefinition ID="MasterWorkflowDefinition" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
