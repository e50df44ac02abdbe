/*
 * Code-behind for the runtime master page. At pre-render it sets right-to-left direction for RTL
 * cultures. It shows the lh and lc placeholders only when the page's compatibility level is
 * exactly "V7". It also registers the Rad script references when the page has a ScriptManager. lh
 * and lc are used without null checks, so the markup must declare both.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using SelleZo.Sequence.Client.Web.UI.Controls;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Forms.Web.UI;

	public class Runtime : MasterPage
	{
		protected ContentPlaceHolder dth;
		// Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
		protected HtmlControl htmlTag;
		protected ContentPlaceHolder ieh;
		protected ContentPlaceHolder lh;
		protected ContentPlaceHolder rh;
		protected HtmlGenericControl BodyTag;
		protected HtmlForm form1;
		protected Button __PreventSubmitOnEnterButton;
		protected CompositeScriptManager PageScriptManager;
		protected AjaxManagerAdapter ajaxManager;
		protected ContentPlaceHolder lc;
		protected ContentPlaceHolder rc;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (htmlTag != null
				&& SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft)
			{
				htmlTag.Attributes["dir"] = "rtl";
			}
			// The comparison is exact and case-sensitive, so any other level hides both
			// placeholders.
			bool isV7 = this.Page.GetCompatibilityLevel() == "V7";

			lh.Visible = isV7;
			lc.Visible = isV7;

            ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
            if (scriptManager != null)
            {
                scriptManager.RegisterRadScriptReferences();
            }
        }
	}
}
