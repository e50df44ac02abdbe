<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.CreateJobDefinitionWizard, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WorkflowVariablesPage" runat="server"><ContentTemplate><sd:WizardButton ID="CreateButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
