/*
 * Provides one shared station-details instance that compares unequal to every station, itself
 * included. Its hash code stays the default object hash.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
	[DataContract(Namespace = "http://galvirix.com/sequence/2008/03/notifications")]
	class InterceptorStationDetails : IStationDetails
    {
        public static InterceptorStationDetails Instance { get; } = new InterceptorStationDetails();

		[DataMember]
		public object Id { get; private set; }

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Because this returns false even for the same reference, any lookup relying on these
        /// Equals methods never finds this instance.
        /// </summary>
        public override bool Equals(object obj) => false;

        public bool Equals(IStationDetails other) => false;

        private InterceptorStationDetails()
        {
            Id = string.Empty;
        }
    }
}
