/*
 * Builds the virtual paths of the shared layout pages and resources used at run time and at design
 * time. Resource and theme paths come straight from PathUtil, and every page URL is
 * LayoutsVirtualPath plus a page name. LayoutsVirtualPath picks, in order, a fixed root path when
 * no HTTP request is active, a per-request application path stored in HttpContext.Items, or a path
 * resolved once from "~/_layouts" and cached for the AppDomain.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Forms.HtmlView.Utility
{
    /// <summary>
    /// Utility class for common path settings for runtime and for designtime
    /// </summary>
    public static class PathUtility
    {
        #region Constante

        /// <summary>
        /// Sequence App Path - key for items
        /// </summary>
        private const string sequenceAppPathKey = "SequenceAppPath";
        #endregion

        #region Static

        /// <summary>
        /// Guards the one-time computation of layoutsVirtualPath.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Virtual path to the IButtons and other resources
        /// </summary>
        public static string SharedResourcesPath
        {
            get
            {
                return PathUtil.SharedResourcesVirtualPath;
            }
        }

        /// <summary>
        /// Physical path to the IButtons and other resources
        /// </summary>
        public static string SharedResourcesPhysicalPath
        {
            get
            {
                return PathUtil.SharedResourcesPhysicalPath;
            }
        }

        internal static string ChooseRecipientsUrl
        {
            get
            {
                // LayoutsVirtualPath already ends with a slash, so page names are appended
                // directly: "/seq/_layouts/" gives "/seq/_layouts/ChooseRecipients.aspx".
                return LayoutsVirtualPath + "ChooseRecipients.aspx";
            }
        }

        internal static string SubFormUrl
        {
            get
            {
                return LayoutsVirtualPath + "SubForm.aspx";
            }
        }

        /// <summary>
        /// Gets the URL for the dialog window.
        /// </summary>
        public static string RuntimeDialogUrl
        {
            get
            {
                return LayoutsVirtualPath + "RuntimeDialog.aspx";
            }
        }

        internal static string TraceUrl
        {
            get
            {
                return LayoutsVirtualPath + "ViewTrace.aspx";
            }
        }

        internal static string ShowMessageUrl
        {
            get
            {
                return LayoutsVirtualPath + "ShowMessage.aspx";
            }
        }

        internal static string ShowMessageAttachmentUrl
        {
            get
            {
                return LayoutsVirtualPath + "ViewFile.aspx";
            }
        }

        internal static string ShowCommentsUrl
        {
            get
            {
                return LayoutsVirtualPath + "ShowComments.aspx";
            }
        }

        internal static string ShowQuestionstUrl
        {
            get
            {
                return LayoutsVirtualPath + "ShowQuestions.aspx";
            }
        }

        internal static string WorkflowSharingUrl
        {
            get
            {
                return LayoutsVirtualPath + "WorkflowSharing.aspx";
            }
        }

        /// <summary>
        /// Holds the cached result of GetAbsolutePath for the whole AppDomain; once set, it is
        /// never recomputed.
        /// </summary>
        private static string layoutsVirtualPath;
        /// <summary>
        /// Like a SharedResourcesPath
        /// </summary>
        public static string LayoutsVirtualPath
        {
            get
            {
                // Outside a request there is no application to resolve against, so the root
                // default is returned and nothing is cached.
                if (HttpContext.Current == null)
                    return "/_layouts/";

                // A per-request application path takes precedence over the cache, so "/seq" gives
                // "/seq/_layouts/".
                if (SequenceAppPath != String.Empty)
                    return SequenceAppPath + "/_layouts/";
                if (layoutsVirtualPath == null)
                {
                    // Double-checked: the second null test stops concurrent first requests from
                    // resolving and assigning the path more than once.
                    lock (lockObj)
                    {
                        if (layoutsVirtualPath == null)
                        {
                            layoutsVirtualPath = GetAbsolutePath("~/_layouts");
                        }
                    }
                }

                return layoutsVirtualPath;
            }
        }

        /// <summary>
        /// Reads the application path that a request stored in HttpContext.Items. A missing value
        /// or "/" yields an empty string, so the root never produces "//_layouts/".
        /// </summary>
        private static string SequenceAppPath
        {
            get
            {
                if (HttpContext.Current == null)
                    return string.Empty;

                if (HttpContext.Current.Items[sequenceAppPathKey] != null
                    && HttpContext.Current.Items[sequenceAppPathKey].ToString() != "/")
                {
                    return HttpContext.Current.Items[sequenceAppPathKey].ToString();
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the theme path for current theme.
        /// </summary>
        public static string ThemePath
        {
            get
            {
                return PathUtil.ThemePath;
            }
        }

        /// <summary>
        /// Resolves an app-relative path against the application and falls back to a site-root path
        /// when the resolved folder is missing on disk. For example, in application "/app",
        /// "~/_layouts" becomes "/app/_layouts/" if that folder exists, and "/_layouts/" otherwise.
        /// </summary>
        private static string GetAbsolutePath(string virtualPath)
        {

            string absolutePath = virtualPath;

            if (!VirtualPathUtility.IsAbsolute(virtualPath))
            {
                absolutePath = VirtualPathUtility.ToAbsolute(virtualPath);
            }

            // Only app-relative input gets the fallback; dropping the "~" leaves a path from the
            // site root.
            if (!DirectoryExists(HostingEnvironment.MapPath(absolutePath))
                &&
                virtualPath.StartsWith("~"))
            {
                absolutePath = virtualPath.Substring(1);
            }

            return VirtualPathUtility.AppendTrailingSlash(absolutePath);
        }

        /// <summary>
        /// Checks whether a folder exists under code access security. It first demands read access
        /// and checks with the caller's rights; if that is denied, it checks again inside the scope
        /// returned by SecurityManager.RevertToSelf, and any failure there counts as not existing.
        /// </summary>
        private static bool DirectoryExists(string directoryName)
        {
            try
            {
                FileIOPermission perm = new FileIOPermission(FileIOPermissionAccess.Read, new[] { directoryName });
                perm.Demand();

                return Directory.Exists(directoryName);
            }
            catch (SecurityException)
            {
                using (SelleZo.Sequence.Security.SecurityManager.RevertToSelf())
                    try
                    {
                        return Directory.Exists(directoryName);
                    }
                    catch
                    {
                    }
            }

            return false;
        }

        #endregion
    }
}
