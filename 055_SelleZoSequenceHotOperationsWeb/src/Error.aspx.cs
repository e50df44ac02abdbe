/*
 * Error page that shows the localized message whose resource key ExecuteError placed in
 * Context.Items before Server.Transfer. Server.Transfer keeps the same HttpContext, so the key
 * survives. It also sets the return-link text, using the Hot Operations runtime's ResourceManager,
 * fetched once per page instance.
 */
using SelleZo.Sequence.Runtime.Web.UI;
using System;
using System.Resources;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Web
{
    public class Error : PortalBasePage
    {
        protected System.Web.UI.WebControls.Label ErrorLabel;
        protected System.Web.UI.WebControls.HyperLink FlowtimeLink;

        private System.Resources.ResourceManager resourceManager;
        protected override ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = Engine.GetService<IHotOperationRuntime>()
                        .ResourceManager;
                }
                return resourceManager;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FlowtimeLink.Text = ResourceManager.GetString("ReturnToFlowtime");
            var errorMessageKey = Context.Items["__HotOperationsErrorMessageKey"] as string;
            // With no key, the label keeps its markup text.
            if(!String.IsNullOrEmpty(errorMessageKey))
            {
                ErrorLabel.Text = ResourceManager.GetString(errorMessageKey);
            }
        }
    }
}
