<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowVariablesWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowVariablesEditor" Src="~/Web/UI/WorkflowVariablesEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WorkflowVariablesPage" runat="server"><ContentTemplate>
<uc:WorkflowVariablesEditor ID="WorkflowVariablesEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
