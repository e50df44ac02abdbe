namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public partial class FormFieldDataSourceWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage FormFieldDataSourceListPage;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage FormFieldDataSourcePage;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage FormFieldNewDataSourcePage;
    }
}
