using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
	/// <summary>
	/// Represents a name which can be used to refer to states factory (from <see cref="IStationStatesFactory"/>).
	/// </summary>
	public sealed class StationStatesName
    {
        /// <summary>
        /// Name of the states factory.
        /// </summary>
        internal string Name { get; }

        /// <summary>
        /// Internal constructor so only StationStates defines the valid names; a null name throws
        /// at once.
        /// </summary>
        internal StationStatesName(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
    }
}
