/*
 * Turns a query's workflowSpaceId into a WorkflowSpaceResolutionService for that space; unlike the
 * workflow and solution factories, it does not require an HttpContext.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// A factory that produces services that are bound to resolve a given workflow element.
    /// </summary>
    public class WorkflowSpaceResolutionServiceFactory : IRootComponentResolutionServiceFactory
    {
        /// <inheritdoc />
        public bool TryCreate(
            IComponentDesignerHost host,
            System.Collections.Specialized.NameValueCollection query,
            out IRootComponentResolutionService service)
        {
            // Starts as null so every false return leaves no service.
            service = null;

            Guid workflowSpaceId;
            GuidUtil.TryParse(query["workflowSpaceId"], out workflowSpaceId);

            // Only a non-empty id yields a service; Guid.Empty returns false.
            if (workflowSpaceId != Guid.Empty)
            {
                service = new WorkflowSpaceResolutionService(workflowSpaceId);
                return true;
            }

            return false;
        }
    }
}
