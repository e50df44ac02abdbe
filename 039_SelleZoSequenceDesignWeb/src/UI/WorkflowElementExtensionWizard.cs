/*
 * Wizard page that edits one extension of an extensible workflow element. It serves as its own
 * component resolution service. When asked for the component, it reads the extension name from the
 * request's "extension" parameter, looks it up in the parent element's Extensions and titles the
 * page after it. Once the host exists, it registers the page's validation summary as a service,
 * and wizard views are placed in WizardContent.
 */
using System;
using System.Drawing.Design;
using System.Xml.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Subscription;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime.Subscription;
using SelleZo.Sequence.ComponentModel.Subscription;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowElementExtensionWizard : ComponentWizard<IWorkflowElementExtension>, IComponentResolutionService
    {
        protected WebControls.ValidationSummary PageValidationSummary;
        protected PlaceHolder WizardContent;

        public WorkflowElementExtensionWizard()
        {}

        public string BaseQuery
        {
            // Uri.Query includes the leading "?", or is empty when there is no query.
            get { return Page.Request.Url.Query; }
        }

        protected override Control ViewPlaceHolder
        {
            get { return WizardContent; }
        }
        
        public override void OnHostCreated()
        {
            base.OnHostCreated();
            // Registered by type, so designer components asking the host for a ValidationSummary
            // receive this page's instance.
            Host.AddService(typeof(WebControls.ValidationSummary), PageValidationSummary);
        }

        public object GetComponent(IComponentDesignerHost host, object parent)
        {
            IExtensibleWorkflowElement extensible = parent as IExtensibleWorkflowElement;
            // Any parent that does not implement IExtensibleWorkflowElement stops resolution here.
            if (!(parent is IExtensibleWorkflowElement))
                throw new InvalidOperationException(String.Format("The type '{0}' must implement '{1}' interface", parent.GetType().FullName, typeof(IExtensibleWorkflowElement).FullName));

            // This is the parameter that WorkflowElementExtensionWizardOptions adds when it opens
            // this page.
            string name = Request.QueryString["extension"];
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException("The request query string is invalid.");

            IWorkflowElementExtension extension = extensible.Extensions.Find(name);
            if (extension == null)
                throw new InvalidOperationException(String.Format("The extension '{0}' was not found in the extensions collection.", name));

            // Example: an extension named Email gives the title "Email Wizard".
            Title = name + " Wizard";
            
            return extension;
        }

        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return this;
        }
    }
}
