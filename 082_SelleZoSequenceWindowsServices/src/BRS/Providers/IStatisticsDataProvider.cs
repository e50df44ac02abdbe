using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// This class provides the calculation of statistics data.
	/// </summary>
	public interface IStatisticsDataProvider : IDataProvider
	{
		/// <summary>
		/// Calculates statistics.
		/// </summary>
		void CalculateStatistics(WorkflowStatisticItem item);
	}
}
