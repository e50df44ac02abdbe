/*
 * Gives the Goto activity its designer wizard: the host's control loader service loads a fixed
 * .ascx path, and the result is cast to an activity wizard view.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Runtime;


namespace SelleZo.Sequence.Design.Web.UI.Activities.Goto
{
	public class GotoActivityDesigner : ActivityDesigner
	{
		#region Public Methods

		public override IWorkflowElementWizardView<Activity> GetWizardView()
		{
			return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Goto/GotoActivityWizard.ascx");
		}
		#endregion
	}
}
