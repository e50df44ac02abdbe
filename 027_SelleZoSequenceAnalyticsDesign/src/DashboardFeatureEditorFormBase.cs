/*
 * Base for the dashboard feature forms. It fetches the shared IDashboardState once and exposes its
 * current Dashboard. SaveTo does nothing unless a subclass overrides it.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
	public abstract class DashboardFeatureEditorFormBase : ComponentDesignerView<Dashboard>, IDashboardItemForm, IServiceProvider
	{
		private IDashboardState dashboardState;

		protected Dashboard Dashboard
		{
			get
			{
				if (dashboardState == null)
					dashboardState = GetService<IDashboardState>();

				return dashboardState.Dashboard;
			}
		}

		public override void SaveTo(Dashboard component)
		{

		}

		#region IDashboardItemForm Members

		Dashboard IDashboardItemForm.Dashboard
		{
			get { return Dashboard; }
		}

		#endregion

	}
}
