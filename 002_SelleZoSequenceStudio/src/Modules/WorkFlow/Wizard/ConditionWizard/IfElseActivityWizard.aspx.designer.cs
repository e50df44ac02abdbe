namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    public partial class IfElseActivityWizard
    {
        protected global::SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions.BusinessRuleExpressionWizard BreWizard;
    }
}
