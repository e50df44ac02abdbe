namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    public partial class MsgConditionWizard
    {
        protected global::SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions.BusinessRuleExpressionWizard BreWizard;
    }
}
