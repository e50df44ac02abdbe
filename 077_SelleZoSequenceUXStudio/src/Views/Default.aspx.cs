/*
 * Hosts the designer window for a single form view template, placing its view in WindowPlaceHolder
 * and admitting only logged-in users. After the base load, it registers jQuery and jQuery UI
 * script includes for every window except the properties window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.UXStudio.Views
{
	public partial class Default : ComponentWindow<IFormViewTemplate>
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.ScriptManager PageScriptManager;
		protected global::System.Web.UI.WebControls.PlaceHolder WindowPlaceHolder;

		protected override Control ViewPlaceHolder
		{
			get { return this.WindowPlaceHolder; }
		}

		protected override bool IsAccessAllowed()
		{
			return base.IsLoggedIn();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The comparison ignores case. A missing dtewindow value compares as unequal, so the
			// scripts are still included when the parameter is absent.
			if(String.Compare(this.Page.Request.QueryString["dtewindow"], "propertieswindow", true) != 0)
			{
				System.Web.UI.ScriptManager.RegisterClientScriptInclude(
					this.Page,
					typeof(System.Web.UI.Page),
					"jQuery",
					VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-1.7.1.min.js");
				System.Web.UI.ScriptManager.RegisterClientScriptInclude(
					this.Page,
					typeof(System.Web.UI.Page),
					"jQuery1",
					VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-ui-1.8.16.custom.min.js");
			}
		}
	}
}
