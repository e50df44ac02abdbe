/*
 * Tells the designer host which wizard edits an external service consumer activity, loading it
 * through IControlLoaderService, and asks for edits to be submitted as DefinitionOnly with a
 * timeout of 0.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.UI;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web.UI.Activities.ExternalServiceConsumer
{
	public class ExternalServiceConsumerActivityDesigner : ActivityDesigner
	{
		public override IWorkflowElementWizardView<Activity> GetWizardView()
		{
			return (ExternalServiceConsumerActivityWizard)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/ExternalServiceConsumer/ExternalServiceConsumerActivityWizard.ascx");
		}

		public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
		{
			options = WorkflowEditContextSubmitOptions.DefinitionOnly;
			timeout = 0;
		}
	}
}
