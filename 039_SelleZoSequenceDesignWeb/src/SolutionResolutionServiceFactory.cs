using System;
using System.ComponentModel.Design;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// A factory that produces services that are bound to resolve a given solution component.
    /// </summary>
    public class SolutionResolutionServiceFactory : IRootComponentResolutionServiceFactory
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SolutionResolutionServiceFactory"/>.
        /// </summary>
        public SolutionResolutionServiceFactory() { }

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

            // Declines when there is no current HTTP request, even if the query holds an id.
            if (System.Web.HttpContext.Current != null)
            {
                Guid solutionId;
                // The parse result is ignored. A missing or unparsable value leaves Guid.Empty,
                // which is treated as absent.
                GuidUtil.TryParse(query["solutionId"], out solutionId);
                // Returning false lets another factory try the same query.
                if (solutionId != Guid.Empty)
                {
                    service = new SolutionResolutionService(solutionId);
                    return true;
                }
            }

            return false;
        }
    }
}
