using System;

namespace SelleZo.Sequence.Analytics.Design
{

	/// <summary>
	/// Defines the report feature editor
	/// </summary>
	internal abstract class DashboardFeatureEditor : IDashboardFeatureEditor
	{
		private IServiceProvider serviceProvider;
		private IDashboardState dashboardState;

		/// <summary>
		/// The provider must supply IDashboardState. The state is cached after the first lookup,
		/// but the dashboard is read from it on every access.
		/// </summary>
		protected Dashboard Dashboard
		{
			get
			{
				if (dashboardState == null)
					dashboardState = (IDashboardState)serviceProvider.GetService(typeof(IDashboardState));

				return dashboardState.Dashboard;
			}
		}

		protected DashboardFeatureEditor(IServiceProvider provider)
		{
			serviceProvider = provider;
		}

		/// <summary>
		/// When overridden in a derived class, saves the editor changes to the report model.
		/// </summary>
		/// <param name="reportModel"></param>
		public abstract void SaveTo(Dashboard reportModel);
	}

}
