/*
 * Designer for the data delete activity: it loads the delete wizard user control through the
 * host's control-loader service and asks that submitted edits carry only the workflow definition,
 * with a timeout of 0.
 */
using System.Diagnostics;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.Data;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public class DataDeleteActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The cast requires the loaded .ascx to derive from ActivityWizardView; otherwise it
            // throws InvalidCastException.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Data/DataDeleteActivityWizard.ascx");
        }


        public override void GetSubmitChangesArguments(out SelleZo.Sequence.Runtime.WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = SelleZo.Sequence.Runtime.WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
