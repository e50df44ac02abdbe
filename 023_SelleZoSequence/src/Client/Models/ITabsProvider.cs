using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// The activities an activity view shows as tabs beside its own content.
	/// </summary>
	public interface ITabsProvider
	{
		IEnumerable<ActivityReference> GetTabs();
	}
}
