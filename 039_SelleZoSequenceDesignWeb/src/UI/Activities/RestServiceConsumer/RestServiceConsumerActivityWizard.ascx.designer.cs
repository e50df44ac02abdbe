namespace SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer
{
    public partial class RestServiceConsumerActivityWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage UseExistingRestServicePage;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage MethodBindingPage;
    }
}
