/*
 * Designer for the join activity: it loads the join wizard control through the host's
 * control-loader service and reports definition-only submit options with a timeout of 0.
 */
using System.Diagnostics;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd
{
    public class JoinActivityDesigner : ActivityDesigner
    {

        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The cast requires the .ascx to derive from ActivityWizardView; any other control
            // type throws InvalidCastException here.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/JoinAnd/JoinActivityWizard.ascx");
        }


        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
