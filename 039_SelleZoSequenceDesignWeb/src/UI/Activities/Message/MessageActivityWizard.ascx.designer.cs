namespace SelleZo.Sequence.Design.Web.UI.Activities.Message
{
    public partial class MessageActivityWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;
    }
}
