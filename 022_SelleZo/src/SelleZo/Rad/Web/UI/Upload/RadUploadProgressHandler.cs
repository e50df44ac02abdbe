using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.Script.Serialization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Answers the progress area's polls (registered as "SelleZo.Rad.RadUploadProgressHandler.v8.ashx"):
    /// the state <see cref="RadUploadHttpModule"/> keeps for the upload the "RadUrid" query value
    /// names, as JSON; an unknown id answers that nothing is known of it.
    /// </summary>
    public class RadUploadProgressHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string id = context.Request.QueryString[RadUploadHttpModule.RequestIdKey];
            RadUploadProgress progress = RadUploadHttpModule.GetProgress(id);
            var answer = new Dictionary<string, object> { { "RadUrid", id }, { "InProgress", progress != null && !progress.Completed } };
            if (progress != null)
            {
                answer["RequestSize"] = progress.TotalBytes;
                answer["BytesReceived"] = progress.ReceivedBytes;
                answer["Completed"] = progress.Completed;
                answer["SecondsElapsed"] = (long)(DateTime.UtcNow - progress.Started).TotalSeconds;
            }
            context.Response.ContentType = "application/json";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Write(new JavaScriptSerializer().Serialize(answer));
        }
    }
}
