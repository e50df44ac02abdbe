/*
 * Base for all station messages: it records the group, the creation time in UTC, the sender and
 * the recipients, and decides addressing. An empty recipient list means broadcast, so
 * IsIntendedFor accepts every station, while IsExplicitlyIntendedFor needs the station to be
 * listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    public abstract class Message : NotificationMessage
    {
        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        [DataMember]
        public IStationDetails Sender { get; set; }

        [DataMember]
        public IEnumerable<IStationDetails> Recipients { get; set; }

        protected internal Message()
        {
            // Stamped at construction, so a message resent by the retry loop keeps the time it was
            // first created.
            this.Timestamp = DateTime.UtcNow;
            this.Recipients = new IStationDetails[] { };
        }

        public bool IsIntendedFor(IStationDetails station)
        {
            return this.Recipients.Count() == 0 || this.Recipients.Any(s => s.Equals(station));
        }

        public bool IsExplicitlyIntendedFor(IStationDetails station)
        {
            return this.Recipients.Any(s => s.Equals(station));
        }

        [UsedImplicitly]
        public bool IsFrom(params IStationDetails[] from)
        {
            // Throws NullReferenceException when Sender is null; the comparison uses the station's
            // own Equals.
            return from.Any(f => Sender.Equals(f));
        }
    }
}
