<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowExpressionBuilder" Src="~/Web/UI/Expressions/WorkflowExpressionBuilder.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WorkflowExpressionBuilder" runat="server"><ContentTemplate><expressi9:ExpressionTextBoxValidator ID="ExpressionValidator" runat="server" /><uc:WorkflowExpressionBuilder ID="ExpressionBuilder" runat="server" /><asp:PlaceHolder ID="ExpressionBuilderPlaceHolder" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
