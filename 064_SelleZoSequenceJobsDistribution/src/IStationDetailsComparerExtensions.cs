/*
 * station1 can lead only when the comparer ranks it strictly above station2; equal ranks give
 * false.
 */
namespace SelleZo.Sequence.Jobs.Distribution
{
	static class IStationDetailsComparerExtensions
	{
		public static bool CanLead(this IStationDetails station1, IStationDetails station2, IStationDetailsComparer stationDetailsComparer) =>
			stationDetailsComparer.Compare(station1, station2) > 0;
	}
}
