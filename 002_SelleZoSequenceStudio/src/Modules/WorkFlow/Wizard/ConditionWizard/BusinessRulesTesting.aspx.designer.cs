namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    public partial class BusinessRulesTesting
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage BusinessRulesTestingPage;
    }
}
