using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A label that can encode its text as HTML. Used by 039's pickers; the forms label of
    /// 052 derives from it.
    /// </summary>
    public class RadLabel : System.Web.UI.WebControls.Label
    {
        /// <summary>Whether the label registers a client object with the page's script manager.</summary>
        [DefaultValue(true)]
        public bool RegisterWithScriptManager
        {
            get { return (bool?)ViewState["RegisterWithScriptManager"] ?? true; }
            set { ViewState["RegisterWithScriptManager"] = value; }
        }

        /// <summary>Whether the text is written HTML-encoded instead of as markup.</summary>
        [DefaultValue(false)]
        public bool HtmlEncode
        {
            get { return (bool?)ViewState["HtmlEncode"] ?? false; }
            set { ViewState["HtmlEncode"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (HtmlEncode && !HasControls())
            {
                writer.Write(HttpUtility.HtmlEncode(Text));
                return;
            }
            base.RenderContents(writer);
        }
    }
}
