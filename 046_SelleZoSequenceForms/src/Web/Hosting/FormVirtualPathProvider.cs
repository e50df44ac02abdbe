/*
 * Serves form templates to ASP.NET as virtual directories and files under a root path, and hands
 * other paths to the previous provider, or to the base implementation for cache dependencies.
 * Every override first resolves its path through GetVirtualPath. That method rejects paths that
 * don't contain the root path, then resolves the rest from the root down and caches each result,
 * misses included, for the current request. Form objects answer existence, lookup, hash and
 * cache-key queries directly. The tree hangs off a private root directory whose only child is the
 * wf directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web.Hosting;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    public sealed class FormVirtualPathProvider : VirtualPathProvider
    {
        private FormVirtualDirectory rootDirectory;

        internal FormVirtualPathProvider(string rootPath)
        {
            rootDirectory = new RootFormVirtualDirectory(rootPath);
        }

        internal FormVirtualDirectory RootDirectory
        {
            get { return rootDirectory; }
        }

        public override string CombineVirtualPaths(string basePath, string relativePath)
        {
            // When the combined path resolves to a form object, the path stored on that object is
            // returned instead of the combined string.
            VirtualFileBase cachedVirtualPath = GetCombinedVirtualPath(basePath, relativePath);
            if (cachedVirtualPath != null)
            {
                return cachedVirtualPath.VirtualPath;
            }

            return Previous.CombineVirtualPaths(basePath, relativePath);
        }

        public override bool DirectoryExists(string virtualDir)
        {
            FormVirtualDirectory dir = GetVirtualPath(virtualDir) as FormVirtualDirectory;
            if (dir != null)
            {
                return true;
            }

            return Previous.DirectoryExists(virtualDir);
        }

        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            FormVirtualDirectory dir = GetVirtualPath(virtualDir) as FormVirtualDirectory;
            if (dir != null)
            {
                return dir;
            }

            return Previous.GetDirectory(virtualDir);
        }

        public override bool FileExists(string virtualPath)
        {
            FormVirtualFile file = GetVirtualPath(virtualPath) as FormVirtualFile;
            if (file != null)
            {
                return true;
            }

            return Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            FormVirtualFile file = GetVirtualPath(virtualPath) as FormVirtualFile;
            if (file != null)
            {
                return file;
            }

            return Previous.GetFile(virtualPath);
        }

        public override string GetFileHash(string virtualPath, IEnumerable virtualPathDependencies)
        {
            FormVirtualFile file = GetVirtualPath(virtualPath) as FormVirtualFile;
            if (file != null)
            {
                return file.FileHash;
            }

            return Previous.GetFileHash(virtualPath, virtualPathDependencies);
        }

        public override string GetCacheKey(string virtualPath)
        {
            // Form files use FileHash as their cache key as well, so a changed template produces a
            // new key.
            FormVirtualFile file = GetVirtualPath(virtualPath) as FormVirtualFile;
            if (file != null)
            {
                return file.FileHash;
            }

            return Previous.GetCacheKey(virtualPath);
        }

        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            // Form files get no cache dependency, so a change reaches ASP.NET only through
            // FileHash.
            FormVirtualFile file = GetVirtualPath(virtualPath) as FormVirtualFile;
            if (file != null)
            {
                return null;
            }

            return base.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        }

        public string GetFileVirtualPath(IFormViewTemplate template)
        {
            return RootDirectory.GetFileVirtualPath(template);
        }

        /// <summary>
        /// Returns null for any virtual file that isn't a form file, such as one from the previous
        /// provider.
        /// </summary>
        public IFormViewTemplate GetFormViewTemplate(VirtualFile virtualFile)
        {
            FormVirtualFile formVirtualFile = virtualFile as FormVirtualFile;
            if (formVirtualFile != null)
            {
                return formVirtualFile.Template;
            }

            return null;
        }

        private VirtualFileBase GetCombinedVirtualPath(string basePath, string relativePath)
        {
            // An application-relative path is made absolute, as .NET's Combine does and Mono's doesn't.
            return GetVirtualPath(VirtualPathUtilityEx.ToAbsolute(VirtualPathUtilityEx.Combine(basePath, relativePath)));
        }

        private VirtualFileBase GetVirtualPath(string virtualPath)
        {
            // Any path that doesn't contain the root path anywhere, ignoring case, is rejected
            // before the cache is touched.
            if (virtualPath.IndexOf(rootDirectory.VirtualPath, 0, StringComparison.OrdinalIgnoreCase) == -1)
            {
                return null;
            }

            IDictionary<string, VirtualFileBase> virtualPathCache = null;

            // The cache is kept in the current request context's Items under the VirtualFileBase
            // type key, so all lookups within one request share it. Without a context, each call
            // gets a new, empty dictionary and nothing is reused.
            AspFormsContext context = AspFormsContext.Current;
            if (context != null)
            {
                virtualPathCache = (IDictionary<string, VirtualFileBase>)context.Items[typeof(VirtualFileBase)];
                if (virtualPathCache == null)
                {
                    virtualPathCache = new Dictionary<string, VirtualFileBase>(StringComparer.OrdinalIgnoreCase);
                    context.Items[typeof(VirtualFileBase)] = virtualPathCache;
                }
            }
            else
            {
                virtualPathCache = new Dictionary<string, VirtualFileBase>(StringComparer.OrdinalIgnoreCase);
            }

            return GetCachedVirtualPath(virtualPath, virtualPathCache);
        }

        /// <summary>
        /// Resolves recursively. An uncached path is either the root itself or a child of its
        /// parent directory's path, and the parent is resolved the same way first. Resolution
        /// climbs toward the root, then descends one GetChildren call per segment.
        /// </summary>
        private VirtualFileBase GetCachedVirtualPath(string virtualPath, IDictionary<string, VirtualFileBase> virtualPathCache)
        {
            VirtualFileBase cachedVirtualPath;
            if (!virtualPathCache.TryGetValue(virtualPath, out cachedVirtualPath))
            {
                // The root is matched ignoring case, like the cache's comparer.
                if (String.Compare(rootDirectory.VirtualPath, virtualPath, true) == 0)
                {
                    cachedVirtualPath = rootDirectory;
                }
                else if (cachedVirtualPath == null)
                {
                    FormVirtualDirectory parentDirectory = GetCachedVirtualPath(VirtualPathUtilityEx.GetDirectory(virtualPath), virtualPathCache) as FormVirtualDirectory;
                    if (parentDirectory != null)
                    {
                        // The child name is the last segment of the path after a trailing slash is
                        // removed, so a directory path and a file path both match by name.
                        cachedVirtualPath = parentDirectory.GetChildren(VirtualPathUtilityEx.GetFileName(VirtualPathUtilityEx.RemoveTrailingSlash(virtualPath)));
                    }
                }

                // The result is stored even when it is null, so a failed lookup isn't repeated
                // with the same cache.
                virtualPathCache[virtualPath] = cachedVirtualPath;
            }

            return cachedVirtualPath;
        }

        /// <summary>
        /// Root of the tree. Its only child is a WorkflowRootVirtualDirectory at the wf segment
        /// below the root path.
        /// </summary>
        class RootFormVirtualDirectory : FormVirtualDirectory
        {
            private List<FormVirtualDirectory> directories;

            internal RootFormVirtualDirectory(string virtualPath) : base(virtualPath)
            {
                directories = new List<FormVirtualDirectory>();
                directories.Add(new WorkflowRootVirtualDirectory(VirtualPathUtilityEx.Combine(virtualPath, "wf", true)));
            }

            protected override IEnumerable<FormVirtualDirectory> VirtualDirectories
            {
                get { return directories; }
            }
        }
    }
}
