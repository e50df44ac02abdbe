/*
 * Turns a parsed query string into an ActivityResolutionService when it carries both a workflow id
 * and an activity id.
 */
using System;
using System.Collections.Specialized;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web
{
    public class ActivityResolutionServiceFactory : IRootComponentResolutionServiceFactory
    {
        #region IRootComponentResolutionServiceFactory Members
        public virtual bool TryCreate(IComponentDesignerHost host, NameValueCollection query, out IRootComponentResolutionService service)
        {
            service = null;
            Guid workflowId, activityId;
            // Whether TryParse succeeds is not checked here; only the resulting values are
            // compared with Guid.Empty below.
            GuidUtil.TryParse(query["workflowId"], out workflowId);
            GuidUtil.TryParse(query["activityId"], out activityId);
            // Both ids must be non-empty. Otherwise the method returns false with service still
            // null, so the next factory in the list gets the query.
            if (workflowId != Guid.Empty && activityId != Guid.Empty)
            {
                service = new ActivityResolutionService(activityId, workflowId);
                return true;
            }
            return false;
        }
        #endregion
    }
}
