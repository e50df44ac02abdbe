/*
 * Data access for removing synchronized users, organizational units and groups per filter, with a
 * switch for tombstone-based deletion detection.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.ADSS.Providers
{
	public interface IADSynchronizationDataProviderEx : IDataProvider
	{
		bool UseTombstonesToDetectDeletedObjects { get; set; }

		void DeleteUser(Guid objectGuid, int filterId);

		void DeleteUser(string domain, string username, int filterId);

		void DeleteOrganizationUnit(Guid objectGuid, int filterId);

		void DeleteGroup(Guid objectGuid, int filterId);
	}
}
