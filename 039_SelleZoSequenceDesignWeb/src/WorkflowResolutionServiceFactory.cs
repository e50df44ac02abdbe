using System;
using System.ComponentModel.Design;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// A factory that produces services that are bound to resolve a given workflow element.
    /// </summary>
    public class WorkflowResolutionServiceFactory : IRootComponentResolutionServiceFactory
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WorkflowResolutionServiceFactory"/>.
        /// </summary>
        public WorkflowResolutionServiceFactory() { }

        /// <summary>
        /// Trys to create a <see cref="IRootComponentResolutionService"/> based on <see cref="System.Collections.Specialized.NameValueCollection"/.
        /// </summary>
        /// <param name="host">A <see cref="IComponentDesignerHost"/>.</param>
        /// <param name="query"><see cref="System.Collections.Specialized.NameValueCollection"/> of qs params.</param>
        /// <param name="service">Created service.</param>
        /// <returns>True if able to create service for given params.</returns>
        public virtual bool TryCreate(IComponentDesignerHost host, System.Collections.Specialized.NameValueCollection query, out IRootComponentResolutionService service)
        {
            service = null;

            if (System.Web.HttpContext.Current != null)
            {
                Guid workflowId;
                // The parse result is ignored. A missing or unparsable value leaves Guid.Empty,
                // which is treated as absent.
                GuidUtil.TryParse(query["workflowId"], out workflowId);

                // Returning false lets another factory try the same query.
                if (workflowId != Guid.Empty)
                {
                    service = new WorkflowResolutionService(workflowId);
                    return true;
                }
            }

            return false;
        }
    }

}
