using System;
using System.Net;

namespace SelleZo.Rad.Web.Design.ODataDataSource
{
    /// <summary>
    /// Downloads the metadata document ($metadata) of an OData service asynchronously: raises
    /// DownloadMetadataSuccess with the document's text, or DownloadMetadataFail when the address
    /// is not a valid absolute URL or the request fails.
    /// </summary>
    public class MetadataLoader
    {
        private readonly string serviceUrl;

        public event DownloadStringCompletedEventHandler DownloadMetadataSuccess;

        public event UnhandledExceptionEventHandler DownloadMetadataFail;

        public MetadataLoader(string serviceUrl)
        {
            this.serviceUrl = serviceUrl;
        }

        /// <summary>The address of the service's metadata document.</summary>
        public static Uri GetMetadataUri(string serviceUrl)
        {
            string url = (serviceUrl ?? string.Empty).Trim();
            if (!url.EndsWith("/$metadata", StringComparison.OrdinalIgnoreCase))
            {
                url = url.TrimEnd('/') + "/$metadata";
            }
            return new Uri(url, UriKind.Absolute);
        }

        /// <summary>Starts the download; the result arrives through the events.</summary>
        public void RequestMetaData()
        {
            Uri uri;
            try
            {
                uri = GetMetadataUri(serviceUrl);
            }
            catch (UriFormatException ex)
            {
                OnFail(ex);
                return;
            }
            WebClient client = new WebClient();
            client.DownloadStringCompleted += delegate(object sender, DownloadStringCompletedEventArgs e)
            {
                client.Dispose();
                if (e.Error != null || e.Cancelled)
                {
                    OnFail(e.Error ?? new OperationCanceledException());
                }
                else if (DownloadMetadataSuccess != null)
                {
                    DownloadMetadataSuccess(this, e);
                }
            };
            client.DownloadStringAsync(uri);
        }

        private void OnFail(Exception error)
        {
            if (DownloadMetadataFail != null)
            {
                DownloadMetadataFail(this, new UnhandledExceptionEventArgs(error, false));
            }
        }
    }
}
