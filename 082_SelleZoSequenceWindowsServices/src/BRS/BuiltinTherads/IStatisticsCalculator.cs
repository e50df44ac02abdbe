using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// This class provides the calculation of statistics data.
	/// </summary>
	public interface IStatisticsCalculator
	{
		/// <summary>
		/// Calculates statistics.
		/// </summary>
		void CalculateStatistics(IWorkflowEngine engine, ref bool bAbort);
	}
}
