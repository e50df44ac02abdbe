using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    /// Represents details about a leader station.
    /// </summary>
    [DataContract(Namespace = "http://sequence-vendor.example/sequence/2008/03/notifications")]
    public sealed class LeaderStationDetails : StationDetails
    {
        /// <summary>
        /// Parameterless constructor for data contract deserialisation; no id is set here.
        /// </summary>
        internal LeaderStationDetails()
        {
        }

        /// <summary>
        /// Initializes a new <see cref="LeaderStationDetails"/> instance
        /// </summary>
        /// <param name="id">The station's unique identifier</param>
        public LeaderStationDetails(object id) : base(id)
        {
        }
    }
}
