/*
 * Code-behind for the subform master page. At pre-render it shows the lh and lc placeholders only
 * for compatibility level "V7" and registers the Rad script references when a ScriptManager
 * exists. Unlike the runtime master, it sets the RTL direction attribute in Render rather than in
 * OnPreRender. lh and lc are used without null checks, so the markup must declare both.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Rendering;
using SelleZo.Sequence.Rendering.Actions;
using SelleZo.Sequence.Runtime.Web.UI.WebControls;
using SelleZo.Sequence.Runtime.Web.UI.WebControls.HtmlView;
using SelleZo.Sequence.Services;

namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
	using SelleZo.Forms;
	using SelleZo.Helpers;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Client.Web.UI.Controls;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Globalization;
	using SelleZo.Sequence.Helpers;
	using SelleZo.Sequence.ProcessModel.Graphs;
	using SelleZo.Sequence.Runtime.FormsEngine;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Validation;
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	
public class Subform : System.Web.UI.MasterPage
{
	protected ContentPlaceHolder dth;
	// Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
	protected HtmlControl htmlTag;
	protected ContentPlaceHolder ieh;
	protected ContentPlaceHolder lh;
	protected ContentPlaceHolder rh;
	protected HtmlGenericControl BodyTag;
	protected HtmlForm form1;
	protected CompositeScriptManager CompositeScriptManager;
	protected AjaxManagerAdapter ajaxManager;
	protected ContentPlaceHolder lc;
	protected ContentPlaceHolder rc;

	protected override void OnPreRender(EventArgs e)
	{
        base.OnPreRender(e);
		
		// Any level other than exactly "V7" hides both placeholders.
		bool isV7 = this.Page.GetCompatibilityLevel() == "V7";

		lh.Visible = isV7;
		lc.Visible = isV7;

        ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
        if (scriptManager != null)
        {
            scriptManager.RegisterRadScriptReferences();
        }
    }
	
	protected override void Render(HtmlTextWriter writer)
	{
		// Setting the attribute just before the base render means it reflects the culture at
		// render time, after every pre-render handler has run.
		if (htmlTag != null
			&& SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft)
		{
			htmlTag.Attributes["dir"] = "rtl";
		}
		
		base.Render (writer);
	}
}
}
