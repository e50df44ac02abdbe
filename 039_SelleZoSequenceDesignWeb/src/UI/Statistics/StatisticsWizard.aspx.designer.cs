namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StatisticsWizard
    {
        protected global::System.Web.UI.ScriptManager PageScriptManager;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;

        protected global::System.Web.UI.UpdatePanel statisticsPanel;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm wizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage editStatisticPage;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
