/*
 * Hosts a dashboard suite filters editor inside a wizard dialog window. The dialog closes once the
 * user's OK click has passed page validation and the editor has accepted its filter changes. The
 * OK handler is attached when child controls are created, so the wizard form must exist by then.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteFilters : ComponentWizard<DataStream>
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DashboardSuiteFiltersEditorPage;

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public DashboardSuiteFiltersEditor Editor
        {
            get
            {
                // Looks the editor up by control ID inside the editor page each time it is read;
                // nothing is cached.
                return ((WizardPage)DashboardSuiteFiltersEditorPage).FindControl<DashboardSuiteFiltersEditor>("DashboardSuiteFiltersEditor");
            }
        }

        public override SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType
        {
            get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Wizard.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            // UpdateFilters runs only on a valid page, and the close script is registered only
            // when both checks hold; otherwise the dialog stays open.
            if (Page.IsValid && Editor.UpdateFilters())
            {
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(Page, typeof(System.Web.UI.Page), "closeDialog", "top.closeDialog(window);", true);
            }
        }
    }
}
