/*
 * Its static constructor registers, once per application domain, a toolbox service under
 * "Sequence.ReportingDesigner" with one "Tools" category and five items. On the first request, not
 * on postbacks, the control writes a script variable that carries the workflow space id taken from
 * the query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Design.Web.UI.Properties;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// Toolbox of the dashboard designer.
	/// </summary>
	public class DashboardToolbox : System.Web.UI.UserControl
	{
		static DashboardToolbox()
		{
			SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService.RegisterToolboxService("Sequence.ReportingDesigner",
				SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService.Create(new ReportingDesignerToolboxItemProvider()));
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// The id is URL-encoded and then JavaScript-encoded so that it stays inside the
				// single-quoted literal.
				this.Page.ClientScript.RegisterStartupScript(
					GetType(),
					"componentUrl",
					string.Format("var cUrl = 'workflowSpaceId={0}';", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(Request.QueryString["workflowSpaceId"]))),
					 true);
			}

		}
	}

	public class ReportingDesignerToolboxItemProvider : SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItemProvider
	{
		#region IToolboxItemProvider Members

		public IEnumerable<string> Categories
		{
			get { return ( new string[] { "Tools" } ); }
		}

		/// <summary>
		/// Builds a new array of items on each access.
		/// </summary>
		public IEnumerable<IToolboxItem> Items
		{
			get
			{
				return new IToolboxItem[] {
					new ReportingDesigerToolboxItem("General"),
					new ReportingDesigerToolboxItem("Data"),
					new ReportingDesigerToolboxItem("Filters"),
					new ReportingDesigerToolboxItem("Dimensions"),
					new ReportingDesigerToolboxItem("Visuals")
				};
			}
		}

		#endregion
	}
}
