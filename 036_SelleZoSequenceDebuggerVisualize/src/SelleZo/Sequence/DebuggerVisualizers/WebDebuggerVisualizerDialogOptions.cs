using System.Collections.Specialized;
using System.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// How a visualizer's dialog opens: its page, size, position and window features, and the query
    /// string it gets. Read from a request, it gives the name of the visualizer service provider
    /// factory the debugger window was opened with (query string "vis.f", a name chosen here).
    /// </summary>
    public class WebDebuggerVisualizerDialogOptions
    {
        /// <summary>The query string key that names the visualizer service provider factory.</summary>
        public const string FactoryQueryStringKey = "vis.f";

        private readonly NameValueCollection queryString = new NameValueCollection();

        public WebDebuggerVisualizerDialogOptions()
        {
            Center = true;
            Scrollable = true;
            ShowStatusBar = true;
        }

        public WebDebuggerVisualizerDialogOptions(HttpContext context)
            : this()
        {
            if (context != null)
            {
                FactoryInvariantName = context.Request.QueryString[FactoryQueryStringKey];
            }
        }

        public string Url { get; set; }

        public Unit Width { get; set; }

        public Unit Height { get; set; }

        public Unit Left { get; set; }

        public Unit Top { get; set; }

        public bool Center { get; set; }

        public bool Resizable { get; set; }

        public bool Scrollable { get; set; }

        public bool ShowStatusBar { get; set; }

        public NameValueCollection QueryString
        {
            get { return queryString; }
        }

        public string FactoryInvariantName { get; set; }
    }
}
