namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class SelectSnippetWizard
    {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage CustomSettingsPage;
    }
}
