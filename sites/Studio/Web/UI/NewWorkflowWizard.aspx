<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.NewWorkflowWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="NewWorkflowWizardPage" runat="server"><ContentTemplate><asp:Panel ID="PermissionTypePanel" runat="server" /><asp:RadioButtonList ID="PermissionTypesRadioList" runat="server" /><asp:TextBox ID="txtWorkflowName" runat="server" /><asp:TextBox ID="txtWorkflowAlias" runat="server" /><asp:TextBox ID="txtWorkflowDescription" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
