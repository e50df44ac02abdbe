/*
 * Describes one shell toolbox entry, identified and labelled by its constructor name, under fixed
 * category and description text.
 */
using System.Drawing;
using System.IO;
using System.Web;

namespace SelleZo.Sequence.Analytics.Design
{
    public class ReportingDesigerToolboxItem : SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem 
    {
        string name;
        public ReportingDesigerToolboxItem(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// ToolId and DisplayName both return the same constructor name.
        /// </summary>
        public string ToolId
        {
            get { return name; }
        }

        public string Category
        {
            get { return "Tools"; }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public string Description
        {
            get { return "General"; }
        }

        /// <summary>
        /// Each read opens the icon file again and builds a new Bitmap; MapPath resolves the
        /// relative path against the current HTTP request, so one must be active.
        /// </summary>
        public Bitmap Bitmap
        {
            get { return new Bitmap(File.OpenRead(HttpContext.Current.Server.MapPath(@".\Resources\Images\ToolboxItem.ico"))); }
        }

        public void Lock()
        {
        }
    }
}
