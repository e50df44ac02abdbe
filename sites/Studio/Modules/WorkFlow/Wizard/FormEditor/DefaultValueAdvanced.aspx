<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.DefaultValueAdvanced, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="uc" TagName="WorkflowExpressionBuilder" Src="~/Web/UI/Expressions/WorkflowExpressionBuilder.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table>
<tr><td id="topTitle" runat="server"></td></tr>
</table>
<input type="hidden" id="hdOldExpression" runat="server" />
<asp:Label ID="lblSuccess" runat="server" />
<asp:Button ID="btnValidate" runat="server" OnClick="btnValidate_Click" />
<asp:Button ID="next" runat="server" OnClick="next_Click" />
<uc:WorkflowExpressionBuilder ID="workflowExpressionBuilder" runat="server" OnRetrieveRuntime="OnWorkflowExpressionBuilderRetrieveRuntime" />
<input type="text" id="lastActivityId" runat="server" />
</form>
</body>
</html>
