/*
 * Abstract base for wizard views that edit an Activity workflow element.
 */
using SelleZo.Sequence.WorkflowModel;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class ActivityWizardView : WorkflowElementWizardView<Activity>
	{
		protected ActivityWizardView()
		{
		}
	}
}
