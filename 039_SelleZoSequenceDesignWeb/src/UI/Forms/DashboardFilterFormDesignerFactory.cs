/*
 * Decides whether a request is for a dashboard filter form. Each TryCreate accepts the page only
 * when its "dashboardFilterId" query value parses as a non-empty Guid, and then builds a
 * DashboardFilterFormDesigner for that page.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	/// <summary>
	/// Represents the dashboard filter form designer factory.
	/// </summary>
	public sealed class DashboardFilterFormDesignerFactory : FormDesignerFactory
	{
		public override bool TryCreate(FormPage page, out FormDesigner editor)
		{
			editor = null;
			Guid id;
		    // Returning false with a null editor lets FormDesignerFactoryProvider go on to ask the
		    // next factory in its list.
		    if (!GuidUtil.TryParse(page.Request.QueryString["dashboardFilterId"], out id) ||
		        id == Guid.Empty) return false;
		    editor = new DashboardFilterFormDesigner(page);
		    return true;
		}

		public override bool TryCreate(FormFieldPage page, out FormDesigner editor)
		{
			editor = null;
			Guid id;
            if (!GuidUtil.TryParse(page.Request.QueryString["dashboardFilterId"], out id) ||
                id == Guid.Empty) return false;
            editor = new DashboardFilterFormDesigner(page);
			return true;
		}
	}
}
