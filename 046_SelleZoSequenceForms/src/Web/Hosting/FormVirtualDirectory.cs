/*
 * Base for the provider's read-only tree of virtual directories. Subclasses supply their child
 * directories and files through the two protected enumerables, which are empty unless overridden.
 * Children, Directories and Files expose these to ASP.NET, and GetChildren resolves one path
 * segment against them. GetFileVirtualPath searches the same child directories for the path of a
 * template's file.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web.Hosting;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    abstract class FormVirtualDirectory : VirtualDirectory
    {
        /// <summary>
        /// A directory's path ends with a slash, as its children's paths are combined from it
        /// (Mono's VirtualDirectory keeps the path as it is given).
        /// </summary>
        internal FormVirtualDirectory(string virtualPath)
            : base(System.Web.VirtualPathUtility.AppendTrailingSlash(virtualPath))
        {
        }

        public sealed override IEnumerable Children
        {
            get
            {
                // Children is copied into a new list with directories ahead of files, so
                // GetChildren returns the directory when a directory and a file share a name.
                List<VirtualFileBase> list = new List<VirtualFileBase>();

                foreach (VirtualDirectory d in VirtualDirectories)
                {
                    list.Add(d);
                }

                foreach (FormVirtualFile f in VirtuaFiles)
                {
                    list.Add(f);
                }

                return list;
            }
        }

        public sealed override IEnumerable Directories
        {
            get
            {
                return VirtualDirectories;
            }
        }

        public sealed override IEnumerable Files
        {
            get
            {
                return VirtuaFiles;
            }
        }

        protected virtual IEnumerable<FormVirtualDirectory> VirtualDirectories
        {
            get
            {
                return new FormVirtualDirectory[] { };
            }
        }

        protected virtual IEnumerable<FormVirtualFile> VirtuaFiles
        {
            get
            {
                return new FormVirtualFile[] { };
            }
        }

        /// <summary>
        /// Compares the combined path, ignoring case, with each child's path after any trailing
        /// slash is removed, and returns null when none matches. Derived directories may build new
        /// child objects on each enumeration, so every call repeats that work unless the caller
        /// caches the result.
        /// </summary>
        public virtual VirtualFileBase GetChildren(string name)
        {
            string combinedPath = VirtualPathUtilityEx.Combine(VirtualPath, name, true);
            foreach (VirtualFileBase virtualPath in Children)
            {
                if (string.Compare(VirtualPathUtilityEx.RemoveTrailingSlash(virtualPath.VirtualPath), combinedPath, true) == 0)
                {
                    return virtualPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks each child directory in turn and returns the first non-null path; a directory with
        /// no children, as here by default, returns null.
        /// </summary>
        protected internal virtual string GetFileVirtualPath(IFormViewTemplate template)
        {
            foreach (FormVirtualDirectory directory in VirtualDirectories)
            {
                string virtualPath = directory.GetFileVirtualPath(template);
                if (virtualPath != null)
                {
                    return virtualPath;
                }
            }

            return null;
        }
    }
}
