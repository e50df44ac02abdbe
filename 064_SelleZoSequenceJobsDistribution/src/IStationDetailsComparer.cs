using System.Collections.Generic;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Orders stations (the one that can lead comes first) and tells them apart; its default
    /// implementation is DefaultStationDetailsIdComparer.
    /// </summary>
    public interface IStationDetailsComparer : IComparer<IStationDetails>, IEqualityComparer<IStationDetails>
    {
    }

    /// <summary>
    /// The leader's cache of stations and their work: what it reads and what it writes.
    /// </summary>
    internal interface IStationsWorkBatchCache : IStationsWorkBatchCacheReader, IStationsWorkBatchCacheWriter, System.IDisposable
    {
    }
}
