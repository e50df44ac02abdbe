/*
 * Tells the designer host which wizard edits a database listener activity. It loads that wizard as
 * a user control through the host's IControlLoaderService. It also asks for the activity's edits
 * to be submitted with the DefinitionOnly option and a timeout of 0.
 */
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Messaging;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DatabaseListener
{
	public class DatabaseListenerActivityDesigner : ActivityDesigner
	{
		public override IWorkflowElementWizardView<Activity> GetWizardView()
		{
			return (DatabaseListenerActivityWizard)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/DatabaseListener/DatabaseListenerActivityWizard.ascx");
		}

		public override void GetSubmitChangesArguments(out SelleZo.Sequence.Runtime.WorkflowEditContextSubmitOptions options, out int timeout)
		{
			options = SelleZo.Sequence.Runtime.WorkflowEditContextSubmitOptions.DefinitionOnly;
			timeout = 0;
		}
	}
}
