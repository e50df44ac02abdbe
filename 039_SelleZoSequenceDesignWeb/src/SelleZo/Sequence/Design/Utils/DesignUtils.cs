using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Utils
{
    /// <summary>
    /// Helpers the designer's pages share: a page's style sheet, registered once under its key.
    /// </summary>
    public static class DesignUtils
    {
        public static void RegisterStyleSheet(Page page, string key, string virtualPath)
        {
            string absoluteUrl = UrlUtility.GetFingerprint(virtualPath);
            // With a server-side head the stylesheet is added as a link element; otherwise the
            // same link tag is written through the script manager.
            if (page.Header != null)
            {
                if (page.Header.FindControl(key) != null)
                {
                    return;
                }
                HtmlLink linkControl = new HtmlLink();
                linkControl.ID = key;
                linkControl.Href = absoluteUrl;
                linkControl.Attributes["rel"] = "stylesheet";
                linkControl.Attributes["type"] = "text/css";
                page.Header.Controls.Add(linkControl);
                return;
            }
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(page, typeof(Page), key, string.Format("<link href=\"{0}\" type=\"text/css\" rel=\"stylesheet\" />", absoluteUrl), false);
        }
    }
}
