/*
 * A virtual file backed by a form view template. The provider returns FileHash both as the file
 * hash and as the cache key, so it has to differ whenever the file's content does.
 */
using System.Web.Caching;
using System.Web.Compilation;
using System.Web.Hosting;
using SelleZo.Sequence.Web.IO;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    abstract class FormVirtualFile : VirtualFile
    {
        private IFormViewTemplate template;

        internal FormVirtualFile(IFormViewTemplate template, string virtualPath)
            : base(virtualPath)
        {
            this.template = template;
        }

        internal IFormViewTemplate Template
        {
            get { return template; }
        }

        internal abstract string FileHash { get; }
    }
}
