/*
 * Gives the workflow runtime call-context storage backed by HttpContext.Current.Items, so data set
 * during a request lives only for that request. The private constructor registers the new instance
 * through SetContext, so Create needs no further step.
 */
using System.Collections.Generic;
using System.Web;

using SelleZo.Sequence.Hosting;

namespace SelleZo.Sequence.Web
{
    internal class HttpWorkflowRuntimeCallContext : WorkflowRuntimeCallContext
    {
        private HttpWorkflowRuntimeCallContext()
        {
            SetContext(this);
        }

        protected override bool IsAvailableCore()
        {
            return HttpContext.Current != null;
        }

        /// <summary>
        /// These accessors assume a current request, which is what IsAvailableCore reports.
        /// </summary>
        protected override object GetDataCore(string name)
        {
            return HttpContext.Current.Items[name];
        }

        protected override void SetDataCore(string name, object data)
        {
            HttpContext.Current.Items[name] = data;
        }

        protected override void ClearDataCore(string name)
        {
            HttpContext.Current.Items.Remove(name);
        }

        internal static HttpWorkflowRuntimeCallContext Create()
        {
            return new HttpWorkflowRuntimeCallContext();
        }
    }
}
