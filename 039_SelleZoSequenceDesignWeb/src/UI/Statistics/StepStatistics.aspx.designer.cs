namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StepStatistics
    {
        protected global::System.Web.UI.UpdatePanel statisticsPanel;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm wizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage statisticsStartPage;
    }
}
