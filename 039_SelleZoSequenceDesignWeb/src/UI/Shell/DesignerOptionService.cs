/*
 * Exposes reads and writes of designer options as script-callable web methods with session state
 * enabled. Each call forwards its page and value names to the IDesignerOptionServiceWrapper.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Setting;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Design.Services;


namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    [WebService(Namespace = "http://vendor.example/sequence/2012/01/Design/Option")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    public class DesignerOptionService : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public void SetOptionValue(string pageName, string valueName, object value)
        {
            DesignerOptionServiceWrapper.SetOptionValue(pageName, valueName, value);
        }

        [WebMethod(EnableSession = true)]
        public object GetOptionValue(string pageName, string valueName)
        {
            return DesignerOptionServiceWrapper.GetOptionValue(pageName, valueName);
        }

        /// <summary>
        /// Resolved from WorkflowRuntime.Engine on every access instead of being cached in the
        /// service.
        /// </summary>
        protected IDesignerOptionServiceWrapper DesignerOptionServiceWrapper
        {
            get { return WorkflowRuntime.Engine.GetService<IDesignerOptionServiceWrapper>(); }
        }
    }
}
