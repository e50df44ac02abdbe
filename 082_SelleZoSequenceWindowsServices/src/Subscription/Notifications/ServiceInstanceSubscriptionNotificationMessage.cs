/*
 * Data-contract notification that asks to subscribe or unsubscribe a service instance. It carries
 * the instance id, the action and a minimum last-redirect time in ticks. Both public constructors
 * take their scope from the notifications configuration section.
 */
using System;
using SelleZo.Sequence.Runtime;
using System.Runtime.Serialization;
using SelleZo.Sequence.WindowsServices.Utility;

namespace SelleZo.Sequence.WindowsServices.Subscription.Notifications
{
    [DataContract]
    public class ServiceInstanceSubscriptionNotificationMessage : NotificationMessage
    {
        /// <summary>
        /// Keeps the type from being built without an id and an action from outside the class.
        /// </summary>
        private ServiceInstanceSubscriptionNotificationMessage()
        {
        }

        /// <summary>
        /// The notifications section is read on every construction. If the section is missing, the
        /// null result makes accessing Scope throw.
        /// </summary>
        public ServiceInstanceSubscriptionNotificationMessage(Guid instanceId, SubscriptionAction action) : base(ConfigUtil.GetNotifications().Scope)
        {
            InstanceId = instanceId;
            Action = action;
            // These are DateTime ticks, counted in 100-nanosecond units from year 1. They are not
            // a Unix timestamp, so minLastRedirectAt passed to the other constructor must use the
            // same scale.
            MinLastRedirectAt = new DateTime(1970, 1, 1).Ticks;
        }

        public ServiceInstanceSubscriptionNotificationMessage(Guid instanceId, SubscriptionAction action, long minLastRedirectAt) : base(ConfigUtil.GetNotifications().Scope)
        {
            InstanceId = instanceId;
            Action = action;
            MinLastRedirectAt = minLastRedirectAt;
        }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public SubscriptionAction Action { get; set; }

        [DataMember]
        public long MinLastRedirectAt { get; set; }
    }
}
