namespace SelleZo.Sequence.Jobs.Distribution
{
	/// <summary>
	/// Provides access to the station states collection.
	/// <para>
	/// Defines the standard instances of <see cref="StationStatesName"/>.
	/// </para>
	/// </summary>
	public static class StationStates
    {
        /// <summary>
        /// Gets the server side of the Request Driven Assignment mechanism.
        /// </summary>
        public static StationStatesName RequestDrivenAssignment { get; } = new StationStatesName(nameof(RequestDrivenAssignment));

        /// <summary>
        /// Gets the server side of the Instant Assignment mechanism.
        /// </summary>
        public static StationStatesName InstantAssignment { get; } = new StationStatesName(nameof(InstantAssignment));
    }
}
