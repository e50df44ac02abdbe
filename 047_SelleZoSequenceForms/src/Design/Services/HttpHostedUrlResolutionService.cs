/*
 * Resolves application-relative URLs that start with "~" against the hosting environment's virtual
 * application path, and returns all other URLs unchanged. The single shared instance is exposed
 * through Instance.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Services
{
    internal sealed class HttpHostedUrlResolutionService : IUrlResolutionService
    {
        private static HttpHostedUrlResolutionService instance = new HttpHostedUrlResolutionService();

        private HttpHostedUrlResolutionService()
        {
        }

        internal static HttpHostedUrlResolutionService Instance
        {
            get { return instance; }
        }

        #region 'IUrlResolutionService' Members

        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            // Null, empty and non-tilde input is returned as is.
            if (!String.IsNullOrEmpty(relativeUrl) && relativeUrl[0] == '~')
            {
                string appPath = System.Web.Hosting.HostingEnvironment.ApplicationVirtualPath;

                if (relativeUrl.Length > 1)
                {
                    // A root application path "/" adds nothing, and any other path loses its
                    // trailing slash. So "~/a.aspx" becomes "/a.aspx" at the root and
                    // "/app/a.aspx" under "/app".
                    relativeUrl = (appPath == "/" ? String.Empty : System.Web.VirtualPathUtility.RemoveTrailingSlash(appPath)) + relativeUrl.Substring(1);
                }
                else
                {
                    // A bare "~" resolves to the application path itself.
                    relativeUrl = appPath;
                }
            }

            return relativeUrl;
        }

        #endregion
    }
}
