/*
 * Designer for the web service listener activity; it supplies only the wizard view, loaded from
 * its user control path, and everything else comes from WebServiceListenerActivityDesignerBase.
 */
using System.Web.Services;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.Designers;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public class WebServiceListenerActivityDesigner : WebServiceListenerActivityDesignerBase
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/WebServiceListener/WebServiceListenerActivityWizard.ascx");
        }
    }
}
