namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataDeleteActivityWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm DeleteActivityWizrdForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage TargetDatabaseDetailsPage;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage TransactionDetailsPage;
    }
}
