/*
 * Keeps the edited dashboard in ASP.NET view state across postbacks and keeps the observer
 * attached to whichever dashboard is current.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
	internal sealed class DashboardState : IDashboardState, IStateManager
	{
		private bool isTrackingViewState = false;

		private Dashboard dashboard;
		private IDashboardObserver observer;

		internal DashboardState(IDashboardObserver observer)
		{
			this.observer = observer;
		}

		#region IDashboardState Members

		public Dashboard Dashboard
		{
			get { return dashboard; }
			set
			{
				dashboard = value;
				observer.Observe(dashboard);
			}
		}

		#endregion

		#region IStateManager Members

		bool IStateManager.IsTrackingViewState
		{
			get { return isTrackingViewState; }
		}

		void IStateManager.LoadViewState(object state)
		{
			if (state != null)
			{
				object[] pair = (object[])state;

				if (pair[0] != null)
				{
                    dashboard = (Dashboard)pair[0];
					observer.Observe(dashboard);
				}
			}
		}

		/// <summary>
		/// Detaches the observer before storing the dashboard; LoadViewState attaches it again.
		/// When there is no dashboard, the array has a single null slot, which loading skips.
		/// </summary>
		object IStateManager.SaveViewState()
		{
			object[] pair = new object[1];

			if (dashboard != null)
			{
				observer.UnObserve();
                pair[0] = dashboard;
			}

			return pair;
		}

		void IStateManager.TrackViewState()
		{
			isTrackingViewState = true;
		}

		#endregion
	}


}
