/*
 * Serves as the base page for the deployment screens. After the base pre-render, it includes
 * Deployment.js through a fingerprinted URL built by UrlUtility.GetFingerprint.
 */
using System;
using System.Security.Policy;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Management.Client;
using SelleZo.Sequence.Notifications;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class DeploymentPage : SequencePage
    {
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // The include is keyed by "deploymentjs" and the concrete page type, so it is
            // registered once per page.
            ScriptManager.RegisterClientScriptInclude(
                           this,
                           this.GetType(),
                           "deploymentjs",
                           UrlUtility.GetFingerprint("~/Web/UI/Resources/javaScript/Deployment.js"));
        }
    }
}
