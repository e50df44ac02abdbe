using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Defines base class for a notification station.
    /// </summary>
    [DataContract( Namespace = "http://vendor.example/sequence/2008/03/notifications" )]
    public abstract class StationDetails : IStationDetails, IEquatable<IStationDetails>
    {
        /// <summary>
        /// Gets the id of the station.
        /// </summary>
        [DataMember]
        private object id = default (object);

        /// <summary>
        /// Only the private field is serialized. The property is read-only, so the id is fixed once
        /// the station is built.
        /// </summary>
        [IgnoreDataMember]
        public object Id { get { return id; } }

        /// <summary>
        /// Creates a new instance of the station.
        /// </summary>
        internal StationDetails ()
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="StationDetails" />.
        /// </summary>
        public StationDetails ( object id )
        {
            this.id = id;
        }

        public override int GetHashCode ()
        {
            // The hash mixes Id with the runtime type, so equal ids on different subclasses
            // usually hash apart. A null Id counts as 0.
            return ( Id?.GetHashCode () ?? 0 ) ^ GetType ().GetHashCode ();
        }

        public override bool Equals ( object obj )
        {
            return Equals ( obj as IStationDetails );
        }

        public bool Equals ( IStationDetails other )
        {
            // Equal only when both Id and exact runtime type match. A subclass never equals its
            // base or a sibling with the same id. A null other is never equal.
            return ReferenceEquals ( this, other ) || ( Equals ( Id, other?.Id ) && Equals ( GetType (), other?.GetType () ) );
        }

        public override string ToString () => Convert.ToString ( Id );
    }
}
