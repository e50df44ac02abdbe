/*
 * Master page with no chrome of its own beyond the html, body, form, script manager and content
 * placeholder fields. It marks the whole document right-to-left when the current globalization is
 * right-to-left.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Security;
using System.Security.Principal;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Globalization;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
    public class Empty : PortalMasterBasePage
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl HtmlTag;
        protected HtmlGenericControl Body;
        protected HtmlForm portal;
        protected CompositeScriptManager CompositeScriptManager;
        protected ContentPlaceHolder Content;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // HtmlTag can be null when the page's html element is not a server control.
            // Left-to-right cultures leave the attribute unset rather than writing ltr.
            if (HtmlTag != null && GlobalizationInfo.Current.IsRightToLeft)
            {
                HtmlTag.Attributes["dir"] = "rtl";
            }
        }
    }
}
