/*
 * Master page for subform pages that applies right-to-left direction, V7-only visibility of lh and
 * lc, and Rad script registration during pre-render, the same way the runtime master does.
 */
using System;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio._layouts.Masters
{
    public class Subform : System.Web.UI.MasterPage
    {
        /// <summary>
        /// ASP.NET assigns these fields from controls with the same ID in the master markup.
        /// </summary>
        protected System.Web.UI.WebControls.ContentPlaceHolder dth;
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected System.Web.UI.HtmlControls.HtmlControl htmlTag;
        protected System.Web.UI.WebControls.ContentPlaceHolder ieh;
        protected System.Web.UI.WebControls.ContentPlaceHolder lh;
        protected System.Web.UI.WebControls.ContentPlaceHolder rh;

        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;

        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected AjaxManagerAdapter ajaxManager;

        protected System.Web.UI.WebControls.ContentPlaceHolder lc;
        protected System.Web.UI.WebControls.ContentPlaceHolder rc;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only htmlTag may be absent. lh and lc are dereferenced without a check and must
            // exist in the markup.
            if (htmlTag != null && GlobalizationInfo.Current.IsRightToLeft)
            {
                this.htmlTag.Attributes["dir"] = "rtl";
            }

            // An exact, case-sensitive match on V7 shows both placeholders, and every other level
            // hides them.
            bool isV7Mode = this.Page.GetCompatibilityLevel() == "V7";
            lh.Visible = isV7Mode;
            lc.Visible = isV7Mode;

            System.Web.UI.ScriptManager manager = System.Web.UI.ScriptManager.GetCurrent(this.Page);

            // Registration is skipped when the page has no ScriptManager.
            if (manager != null)
            {		
                manager.RegisterRadScriptReferences();
            }
        }
    }
}
