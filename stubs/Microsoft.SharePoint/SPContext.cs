// Stand-in for Microsoft.SharePoint (SharePoint's server object model), a whole host program that
// can't be had here. It keeps the members the flowtime web parts call: the current site (web) of a
// request, which is the ASP.NET application the request runs in, and the web part manager type.
using System;
using System.Web;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint
{
    /// <summary>The SharePoint context of the current request.</summary>
    public sealed class SPContext
    {
        private const string ItemKey = "Microsoft.SharePoint.SPContext";

        private SPContext(HttpContext context)
        {
            Web = new SPWeb(HttpRuntime.AppDomainAppVirtualPath ?? "/");
        }

        /// <summary>The context of the current request; null outside a request.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return null;
                }
                SPContext current = context.Items[ItemKey] as SPContext;
                if (current == null)
                {
                    current = new SPContext(context);
                    context.Items[ItemKey] = current;
                }
                return current;
            }
        }

        public SPWeb Web { get; private set; }
    }

    /// <summary>A site: here the web application the request runs in.</summary>
    public sealed class SPWeb
    {
        internal SPWeb(string serverRelativeUrl)
        {
            ServerRelativeUrl = serverRelativeUrl;
        }

        /// <summary>The site's URL from the server root, such as "/" or "/sites/a".</summary>
        public string ServerRelativeUrl { get; private set; }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>The web part manager of a page outside a request; its assembly's version names the SharePoint version.</summary>
    public class SPLimitedWebPartManager : IDisposable
    {
        public WebPartCollection WebParts
        {
            get { return new WebPartCollection(); }
        }

        public void Dispose()
        {
        }
    }
}
