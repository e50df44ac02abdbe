using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Stations are compared through IEquatable, which the assignment cache relies on.
    /// </summary>
    public interface IStationDetails : IEquatable<IStationDetails>
    {
        /// <summary>
        /// Gets the id of the station.
        /// </summary>
        /// <value>The id.</value>
        object Id { get; }
    }
}
