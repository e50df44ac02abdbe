/*
 * Designer for sharing activities whose wizard view is the SharingActivityWizard user control,
 * loaded through the host's control loader service and cast to ActivityWizardView.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
    public class SharingActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<SelleZo.Sequence.Activity> GetWizardView()
        {
            return (ActivityWizardView)(Host.GetService<IControlLoaderService>().
                       LoadControl("~/Web/UI/Activities/AccessControl/SharingActivityWizard.ascx"));
        }
    }
}
