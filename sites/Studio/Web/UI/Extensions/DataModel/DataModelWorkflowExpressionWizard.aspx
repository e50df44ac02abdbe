<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataModelWorkflowExpressionWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="expr" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowExpressionBuilder" Src="~/Web/UI/Expressions/WorkflowExpressionBuilder.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WorkflowExpressionBuilder" runat="server"><ContentTemplate><uc:WorkflowExpressionBuilder ID="ExpressionBuilder" runat="server" /><expr:ExpressionTextBoxValidator ID="ExpressionValidator" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="ValidateButton" runat="server" ButtonType="Validate" OnClick="OnValidateButtonClick" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
