/*
 * A designer for web service fault activities. It loads the fault wizard control through the
 * host's control loader service. It submits only the workflow definition with a timeout of 0,
 * which is the same pair its base class returns.
 */
using System.IO;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using IOPath = System.IO.Path;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public sealed class WebServiceFaultActivityDesigner : WebServiceListenerActivityDesignerBase
    {
        #region Methods

        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl(
                "~/Web/UI/Activities/WebServiceListener/WebServiceFaultActivityWizard.ascx");
        }
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
        #endregion
    }
}
