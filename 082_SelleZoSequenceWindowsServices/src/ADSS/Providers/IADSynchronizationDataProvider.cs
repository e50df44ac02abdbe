using System.DirectoryServices;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Html.Transformations;
using System.Collections.Generic;

namespace SelleZo.Sequence.WindowsServices.ADSS.Providers
{
	/// <summary>
	/// Row-by-row path: each directory entry is handled as a user, group or organization, keyed by
	/// the chosen unique key.
	/// </summary>
	public interface IADSynchronizationDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets AD filters, properties which were added by user into ADSS_DB
		/// </summary>
		/// <param name="filters"></param>
		/// <param name="properties"></param>
		void GetADFiltersAndProperties(IList<ADFilter> filters, IList<ADProperty> properties);

		/// <summary>
		/// Deletes all temporary tables.
		/// </summary>
		/// <param name="filterId"></param>
		void DeleteTemporaryTables(int filterId);

		/// <summary>
		/// Updates LastSyncAt property for specific filter.
		/// </summary>
		/// <param name="filterId"></param>
		/// <param name="lastSyncAt"></param>
		void UpdateLastSyncAt(int filterId, System.DateTime lastSyncAt);

		/// <summary>
		/// Executes delete query.
		/// </summary>
		/// <param name="filterId"></param>
		/// <param name="uniqueKey"></param>
		void ExecuteDeleteQuery(int filterId, UniqueKeyProperty uniqueKey);

		/// <summary>
		/// Handles user's creating/updating states
		/// </summary>
		/// <param name="properties">properties</param>
		/// <param name="de">DirectoryEntry object</param>
		/// <param name="filter">filter</param>
		/// <param name="domain">Domain name from config file</param>
		void HandleUser(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, string domain, UniqueKeyProperty uniqueKey, string apostrophe);

		/// <summary>
		/// Handles group's creating/updating states
		/// </summary>
		/// <param name="properties">properties</param>
		/// <param name="de">DirectoryEntry object</param>
		/// <param name="filter">filter</param>
		void HandleGroup(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe);

		/// <summary>
		/// Handles organization's creating/updating states
		/// </summary>
		/// <param name="properties">properties</param>
		/// <param name="de">DirectoryEntry object</param>
		/// <param name="filter">filter</param>
		void HandleOrganization(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe);

		/// <summary>
		/// Updates Group membership.
		/// </summary>
		void HandleBulkGroupMembershipUpdate();

		/// <summary>
		/// Delete rows which are in table dbo.ADSS_TMP_GROUP_MEMBERSHIP by FilterId and ObjectGuid.
		/// </summary>
		void ClearGroupMembershipHelper();

	}
}
