/*
 * Carries the path of the file picked in OpenFile, which fills it with a path relative to its
 * BaseUrl or RootPath rather than a full virtual path.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
    public class FileSelectedEventArgs : EventArgs
    {
        private string virtualPath;

        public FileSelectedEventArgs(string virtualPath)
        {
            this.virtualPath = virtualPath;
        }

        public string VirtualPath
        {
            get { return this.virtualPath; }
        }
    }
}
