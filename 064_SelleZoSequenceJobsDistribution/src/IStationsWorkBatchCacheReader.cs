using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Provides read-only methods for cached stations.
    /// </summary>
    public interface IStationsWorkBatchCacheReader
    {
        /// <summary>
        /// Gets all stations.
        /// </summary>
        IReadOnlyCollection<IStationDetails> AllStations { get; }

        /// <summary>
        /// Gets the assigned stations.
        /// </summary>
        IReadOnlyCollection<AssignedStationDetails> AssignedStations { get; }

        /// <summary>
        /// Gets the unassigned stations.
        /// </summary>
        IReadOnlyCollection<UnassignedStationDetails> UnassignedStations { get; }

        /// <summary>
        /// Determines whether the specified station is known.
        /// </summary>
        /// <param name="station">The station.</param>
        bool IsKnownStation(IStationDetails station);

        /// <summary>
        /// Determines whether the specified worker is assigned.
        /// </summary>
        /// <param name="station">The station.</param>
        bool IsStationAssigned(IStationDetails station);

        /// <summary>
        /// Determines whether the specified station is unassigned.
        /// </summary>
        /// <param name="station">The station.</param>
        bool IsStationUnassigned(IStationDetails station);

        /// <summary>
        /// Gets the assigned station.
        /// </summary>
        /// <param name="station">The station.</param>
        AssignedStationDetails GetAssignedStation(IStationDetails station);

        /// <summary>
        /// Gets the unassigned station.
        /// </summary>
        /// <param name="station">The station.</param>
        UnassignedStationDetails GetUnassignedStation(IStationDetails station);

        /// <summary>
        /// Locks the read.
        /// </summary>
        /// <param name="readAction">The read action.</param>
        void LockRead(Action readAction);

        /// <summary>
        /// Occurs when [worker is unassigned].
        /// </summary>
        event Action<UnassignedStationDetails> StationUnassigned;

        /// <summary>
        /// Occurs when [worker was removed].
        /// </summary>
        event Action<IStationDetails> StationRemoved;
    }
}
