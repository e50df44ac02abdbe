/*
 * Streams a stored custom blob resource, picked by the resourceId request value, back with the
 * resource's own content type; an unknown id writes nothing.
 */
using System;
using System.Web;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Web
{
    public class DisplayImageHttpHandler : BaseHttpHandler
    {
        public override void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);

            // A missing or malformed resourceId makes the Guid constructor throw before any
            // lookup.
            Guid resourceId = new Guid(Request["resourceId"]);
            BlobResource resource = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IBlobResourceService>().GetResource(BlobResourceType.Custom, resourceId);
            if (resource != null)
            {
                Response.ContentType = resource.ContentType;
                Response.BinaryWrite(resource.Content);
            }
        }
    }
}
