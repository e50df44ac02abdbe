using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Orders stations by Id, which must implement IComparable; equality and hashing use the
    /// details' own Equals and GetHashCode, not Id.
    /// </summary>
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    public class DefaultStationDetailsIdComparer : IStationDetailsComparer
    {
        public int Compare(IStationDetails station1, IStationDetails station2)
        {
            return ((IComparable)station1.Id).CompareTo(station2.Id);
        }

        public bool Equals(IStationDetails x, IStationDetails y)
        {
            return object.Equals(x, y);
        }

        public int GetHashCode(IStationDetails obj)
        {
            return obj.GetHashCode();
        }
    }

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
