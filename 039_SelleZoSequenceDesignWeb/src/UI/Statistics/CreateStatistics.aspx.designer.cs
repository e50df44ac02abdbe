namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class CreateStatistics
    {
        protected System.Web.UI.ScriptManager PageScriptManager;

        protected System.Web.UI.UpdatePanel statisticsPanel;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm wizardForm;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage editStatisticPage;
    }
}
