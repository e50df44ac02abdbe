namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Implemented by station states that know the current leader.
    /// </summary>
    public interface IStateWithLeader
    {
        /// <summary>
        /// Gets the leader details.
        /// </summary>
        /// <value>The leader details.</value>
        IStationDetails LeaderDetails { get; }
    }
}
