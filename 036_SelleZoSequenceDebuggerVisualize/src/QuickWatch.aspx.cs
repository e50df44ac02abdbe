/*
 * Sets the page title from the HTML-encoded vis.t query value; for vis.t=Order the title becomes
 * QuickWatch [Order], and an empty value keeps the default title.
 */
using System;

using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatch : SequencePage
    {
        protected override void OnPreRender(EventArgs e)
        {
            string typeName = Request.QueryString["vis.t"];
            if (!string.IsNullOrEmpty(typeName))
                Title = "QuickWatch [" + System.Web.HttpUtility.HtmlEncode(typeName) + "]";
 
            base.OnPreRender(e);
        }
    }
}
