/*
 * Designer for the data insert activity that loads the insert wizard control through the host's
 * IControlLoaderService and casts it to ActivityWizardView; it keeps the base designer's submit
 * arguments.
 */
using System.Diagnostics;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.Data;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public class DataInsertActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Data/DataInsertActivityWizard.ascx");
        }
    }

}
