using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of closed workflow instances moved out of the running ones, for the
	/// background runtime service's closed instances separator (084), which the service runs only when its
	/// configuration names one (the shipped configuration doesn't); neither member is served.
	/// </summary>
	public sealed class MemoryClosedInstancesSeparationDataProvider : IClosedInstancesSeparationDataProvider
	{
		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<long> GetClosedWorkflowInstances(int numOfServices, int modValue, int pageSize)
		{
			throw new NotSupportedException();
		}

		public void MoveWorkflowInstanceToClosedTables(long workflowInstanceId)
		{
			throw new NotSupportedException();
		}
	}
}
