<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.EditStatisticExpression, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowExpressionBuilder" Src="~/Web/UI/Expressions/WorkflowExpressionBuilder.ascx" %>
<uc:WorkflowExpressionBuilder ID="workflowExpressionBuilder" runat="server" OnRetrieveRuntime="workflowExpressionBuilder_RetrieveRuntime" OnExpressionTreePopulating="workflowExpressionBuilder_ExpressionTreePopulating" />
<input type="hidden" id="hdOldExpression" runat="server" />
<asp:ValidationSummary ID="validationSummary" runat="server" />
<asp:Label ID="lblSuccess" runat="server" />
<div id="ExprErr" runat="server"></div>
