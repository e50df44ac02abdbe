/*
 * Designs a file-writer activity: its wizard view is a user control loaded by path and cast to
 * ActivityWizardView, and its submit arguments ask for the definition and data tables.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Activities {
    using SelleZo.Sequence;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Runtime;
    
    public class FileWriterActivityDesigner : ActivityDesigner {
        public override IWorkflowElementWizardView<Activity> GetWizardView() {
            var cls = Host.GetService<IControlLoaderService>();
            return (ActivityWizardView)cls.LoadControl("~/Web/UI/Files/Data/Activities/FileWriterActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout) {
            // Both flags are combined with a bitwise OR, so the submit carries both options
            // together.
            options = WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.DataTablesOnly;
            timeout = 0;
        }
    }
}
