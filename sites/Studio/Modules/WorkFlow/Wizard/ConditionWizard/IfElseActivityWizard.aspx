<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard.IfElseActivityWizard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="uc" TagName="BusinessRuleExpressionWizard" Src="~/Modules/WorkFlow/Wizard/Expressions/BusinessRuleExpressionWizard.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:BusinessRuleExpressionWizard ID="BreWizard" runat="server" OnRetrieveExpressionArguments="OnBreWizardRetrieveExpressionArguments" />
</form>
</body>
</html>
