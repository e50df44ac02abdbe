<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.AddWorkflowSpaceToCategory, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowSpaceSelector" Src="~/Web/UI/Common/UserControls/WorkflowSpaceSelector.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="AddWorkflowToCategoryWizardPage" runat="server"><ContentTemplate><uc:WorkflowSpaceSelector ID="WorkflowSpaceSelector" runat="server" /><asp:Button ID="btnApply" runat="server" OnClick="OnApplyButtonClick" /><asp:Button ID="btnCancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
