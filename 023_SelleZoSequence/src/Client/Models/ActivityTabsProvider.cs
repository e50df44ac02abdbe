/*
 * Gives the tabs of an activity controller. A subclass opts in by overriding SupportsMultipleTabs
 * and supplying the tab activities.
 */
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Client.Controllers;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// Tabs of an activity controller: none unless the activity supports several tabs.
	/// </summary>
	public class ActivityTabsProvider : ITabsProvider
	{
		public ActivityTabsProvider(ActivityController controller)
		{
			Controller = controller;
		}

		protected ActivityController Controller { get; }

		protected virtual bool SupportsMultipleTabs
		{
			get { return false; }
		}

		public IEnumerable<ActivityReference> GetTabs()
		{
			// GetActivities is consulted only when SupportsMultipleTabs is true, so overriding
			// GetActivities alone still yields no tabs.
			return SupportsMultipleTabs ? GetActivities() : Enumerable.Empty<ActivityReference>();
		}

		protected virtual IEnumerable<ActivityReference> GetActivities()
		{
			return Enumerable.Empty<ActivityReference>();
		}
	}
}
