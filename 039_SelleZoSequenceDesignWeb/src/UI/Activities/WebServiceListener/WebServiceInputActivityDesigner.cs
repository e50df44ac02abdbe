/*
 * A designer for web service input activities that loads the input activity wizard control through
 * the host's control loader service. Submit arguments come from its base class.
 */
using System.IO;
using System.Xml.Serialization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;
using IOPath = System.IO.Path;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public sealed class WebServiceInputActivityDesigner : WebServiceListenerActivityDesignerBase
    {
        #region Methods

        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl(
                "~/Web/UI/Activities/WebServiceListener/WebServiceInputActivityWizard.ascx");
        }

        #endregion
    }
}
