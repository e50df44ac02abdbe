using System;
using System.Collections.Specialized;
using SelleZo.Sequence;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of workflow statistics, for the background runtime service's
	/// statistics calculator (084), which calculates the statistics of the active workflows of the definition store.
	/// A statistic's expression is a query of SQL Server's, which the stand-in can't run: no calculation is served
	/// (the stand-in's workflows define no statistics).
	/// </summary>
	public sealed class MemoryStatisticsDataProvider : IStatisticsDataProvider
	{
		public void Initialize(NameValueCollection config)
		{
		}

		public void CalculateStatistics(WorkflowStatisticItem item)
		{
			throw new NotSupportedException();
		}
	}
}
