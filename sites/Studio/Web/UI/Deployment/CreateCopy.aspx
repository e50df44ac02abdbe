<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.CreateCopy, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="workflowDuplicationWizard" runat="server"><ContentTemplate><sd:WizardButton ID="btnDuplicate" runat="server" /><sd:WizardButton ID="btnCancel" runat="server" /><asp:TextBox ID="txtNewWorkflowName" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="actionMessageWizard" runat="server"><ContentTemplate><asp:Button ID="btnOpenWorkflow" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
