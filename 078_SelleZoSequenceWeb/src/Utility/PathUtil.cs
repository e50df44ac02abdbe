/*
 * Computes the virtual and physical locations of the shared resources directory and of the
 * configured theme beneath it. Virtual paths prefer an application path stored in the current
 * request's Items. Without it, the path is resolved from the application root once and cached for
 * the process. The physical path is also cached after the first MapPath call. Both caches are
 * filled under one lock, with a second check inside it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Web.Hosting;
using System.Web.Util;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Web.Utility
{
    /// <summary>
    /// Utility class that handles operations related to web paths.
    /// </summary>
    public static class PathUtil
    {
        /// <summary>
        /// Guards the lazy initialization of both cached path fields.
        /// </summary>
        static object lockObj = new object();

        private const string sequenceAppPathKey = "SequenceAppPath";

        private const string shareResourcesDirectory = "/Shared Resources/";
        private static string sharedResourcesPath;
        private static string sharedResourcesPhysicalPath;

        /// <summary>
        /// Gets the virtual path of the shared resources directory.
        /// </summary>
        public static string SharedResourcesVirtualPath
        {
            get
            {
                // Outside a request there is no context to resolve against, so the bare directory
                // constant is returned.
                if (HttpContext.Current == null)
                    return shareResourcesDirectory;

                if (SequenceAppPath != string.Empty)
                {
                    // This branch is recomputed on every call and bypasses the cache; with Items
                    // holding "/seq" it returns "/seq/Shared Resources/".
                    return SequenceAppPath + shareResourcesDirectory;
                }
                else if (sharedResourcesPath == null)
                {
                    lock (lockObj)
                    {
                        if (sharedResourcesPath == null)
                        {
                            sharedResourcesPath = GetAbsolutePath("~" + shareResourcesDirectory);
                        }
                    }
                }

                return sharedResourcesPath;
            }
        }

        public static string SharedResourcesPhysicalPath
        {
            get
            {
                if (sharedResourcesPhysicalPath == null)
                {
                    lock (lockObj)
                    {
                        if (sharedResourcesPhysicalPath == null)
                        {
                            sharedResourcesPhysicalPath = HostingEnvironment.MapPath("~" + shareResourcesDirectory);
                        }
                    }
                }
                return sharedResourcesPhysicalPath;
            }
        }

        public static string ThemePath
        {
            get
            {
                // With no theme setting, this yields the shared resources path followed by
                // "Themes/Cora/".
                return SharedResourcesVirtualPath + "Themes/" + ThemeName + "/";
            }
        }

        public static string ThemeName
        {
            get
            {
                // The setting is read on every call, not cached.
                string theme = ConfigurationManager.AppSettings["SelleZo.Sequence.Flowtime.Theme"];

                if (string.IsNullOrEmpty(theme))
                    theme = DefaultThemeName;

                return theme;
            }
        }

        public static string DefaultThemeName
        {
            get 
            {
                return "Cora";
            }
        }

        private static string SequenceAppPath
        {
            get
            {
                if (HttpContext.Current == null)
                    return string.Empty;

                // A stored value of "/" counts as absent, which keeps the concatenation in
                // SharedResourcesVirtualPath from producing a leading double slash.
                if (HttpContext.Current.Items[sequenceAppPathKey] != null && 
                    HttpContext.Current.Items[sequenceAppPathKey].ToString() != "/")
                {
                    return HttpContext.Current.Items[sequenceAppPathKey].ToString();
                }
                else
                    return string.Empty;
            }
        }

        private static string GetAbsolutePath(string virtualPath)
        {
            string rootPath = virtualPath;

            if (!VirtualPathUtility.IsAbsolute(virtualPath))
            {
                rootPath = VirtualPathUtility.ToAbsolute(virtualPath);
            }

            // If the app-relative directory is not on disk, the "~" is dropped and the path is
            // taken from the site root. For an application at /app, "/app/Shared Resources/" falls
            // back to "/Shared Resources/".
            if (!DirectoryExists(HostingEnvironment.MapPath(rootPath)) && virtualPath.StartsWith("~"))
            {
                rootPath = virtualPath.Substring(1);
            }

            // The result always ends in a slash, so callers can append file or folder names
            // directly.
            return VirtualPathUtility.AppendTrailingSlash(rootPath);
        }

        private static bool DirectoryExists(string directoryName)
        {
            try
            {
                // A denied read permission does not mean the directory is absent. The check is
                // retried inside the scope returned by SecurityManager.RevertToSelf, and any
                // failure there reports false.
                var fiop = new FileIOPermission(FileIOPermissionAccess.Read, new[] { directoryName });
                fiop.Demand();

                return Directory.Exists(directoryName);
            }
            catch (SecurityException)
            {
                using (SelleZo.Sequence.Security.SecurityManager.RevertToSelf())
                {
                    try
                    {
                        return Directory.Exists(directoryName);
                    }
                    catch
                    {
                    }
                }
            }

            return false;
        }
    }
}
