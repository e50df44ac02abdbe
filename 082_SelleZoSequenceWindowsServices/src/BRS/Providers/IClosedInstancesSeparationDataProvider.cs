using SelleZo.Sequence.Data;
using System.Collections.Generic;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data Provider for closed instances separator.
	/// </summary>
	public interface IClosedInstancesSeparationDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets Ids of closed instances.
		/// </summary>
		IEnumerable<long> GetClosedWorkflowInstances(int numOfServices, int modValue, int pageSize);

		/// <summary>
		/// Moves closed workflow instance to closed tables.
		/// </summary>
		void MoveWorkflowInstanceToClosedTables(long workflowInstanceId);
	}
}
