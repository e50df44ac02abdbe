using System;
using System.Collections.Concurrent;
using System.Web;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The state of one upload request, by the id ("RadUrid") its page gives it.</summary>
    public class RadUploadProgress
    {
        public string RequestId { get; internal set; }
        public long TotalBytes { get; internal set; }
        public long ReceivedBytes { get; internal set; }
        public DateTime Started { get; internal set; }
        public bool Completed { get; internal set; }
    }

    /// <summary>
    /// Watches the upload requests (multipart posts carrying a "RadUrid" query value): each is noted
    /// with its size when it starts and marked received once its body has been read, so that
    /// <see cref="RadUploadProgressHandler"/> can tell the progress area how it stands.
    /// </summary>
    public class RadUploadHttpModule : IHttpModule
    {
        internal const string RequestIdKey = "RadUrid";

        private static readonly ConcurrentDictionary<string, RadUploadProgress> uploads = new ConcurrentDictionary<string, RadUploadProgress>();

        /// <summary>The upload of the id; null when none is known.</summary>
        public static RadUploadProgress GetProgress(string requestId)
        {
            RadUploadProgress progress;
            return requestId != null && uploads.TryGetValue(requestId, out progress) ? progress : null;
        }

        public void Init(HttpApplication application)
        {
            application.BeginRequest += OnBeginRequest;
            application.PostAcquireRequestState += OnBodyRead;
            application.EndRequest += OnBodyRead;
        }

        public void Dispose()
        {
        }

        private static string UploadId(HttpRequest request)
        {
            if (!string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase)
                || request.ContentType == null
                || !request.ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return request.QueryString[RequestIdKey];
        }

        private static void OnBeginRequest(object sender, EventArgs e)
        {
            HttpRequest request = ((HttpApplication)sender).Context.Request;
            string id = UploadId(request);
            if (id == null)
                return;
            uploads[id] = new RadUploadProgress { RequestId = id, TotalBytes = request.ContentLength, Started = DateTime.UtcNow };
        }

        private static void OnBodyRead(object sender, EventArgs e)
        {
            RadUploadProgress progress = GetProgress(UploadId(((HttpApplication)sender).Context.Request));
            if (progress != null)
            {
                progress.ReceivedBytes = progress.TotalBytes;
                progress.Completed = true;
            }
        }
    }
}
