using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// The list is copied on construction, so later changes to the source do not show through.
    /// </summary>
    [CollectionDataContract(Namespace = Constants.NotificationsNamespace)]
    public sealed class UnassignedStationDetailsCollection : ReadOnlyCollection<UnassignedStationDetails>
    {
        public UnassignedStationDetailsCollection(IEnumerable<UnassignedStationDetails> list)
            : base(list.ToList())
        {
        }

        /// <summary>
        /// Parameterless constructor for deserialization, starting from an empty list.
        /// </summary>
        private UnassignedStationDetailsCollection()
            : base(new List<UnassignedStationDetails>())
        {
        }
    }
}
