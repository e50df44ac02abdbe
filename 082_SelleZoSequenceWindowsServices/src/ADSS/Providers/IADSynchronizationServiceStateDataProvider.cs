/*
 * Data access that records the synchronization service's state together with an optional date.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.ADSS.Providers
{
	public interface IADSynchronizationServiceStateDataProvider : IDataProvider
	{
		void UpdateState(ServiceState state, DateTimeOffset? date);
	}
}
