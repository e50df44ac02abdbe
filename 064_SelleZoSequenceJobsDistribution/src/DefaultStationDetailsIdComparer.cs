/*
 * Orders stations by their Id, which must implement IComparable or the cast throws
 * InvalidCastException; equality and hashing instead defer to the station objects' own Equals and
 * GetHashCode.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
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
}
