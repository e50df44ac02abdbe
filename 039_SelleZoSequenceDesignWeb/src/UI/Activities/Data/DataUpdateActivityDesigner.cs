/*
 * Designer for the data update activity; its wizard view is a user control loaded by path through
 * the host's control loader service.
 */
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{

	public class DataUpdateActivityDesigner : ActivityDesigner
	{
		public override IWorkflowElementWizardView<Activity> GetWizardView()
		{
			// The cast throws if the loaded control is not an ActivityWizardView.
			return ( ActivityWizardView ) Host.GetService<IControlLoaderService>().LoadControl( "~/Web/UI/Activities/Data/DataUpdateActivityWizard.ascx" );
		}
	}
}
