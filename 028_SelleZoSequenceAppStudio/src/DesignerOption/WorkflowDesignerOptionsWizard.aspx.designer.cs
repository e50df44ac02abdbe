namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    public partial class WorkflowDesignerOptionsWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm DesignerSettingsUpdatePanelWizard;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage CustomSettingsPage;
    }
}
