namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class AdvancedGroupPicker
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage AdvancedGroupPickerPage;
    }
}
