/*
 * Binds the generic workflow element designer view to the Activity element type.
 */
using SelleZo.Sequence.WorkflowModel;

namespace SelleZo.Sequence.Design.Web.UI
{
	public class ActivityDesignerView : WorkflowElementDesignerView<Activity>
	{ 
	}
}
