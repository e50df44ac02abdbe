/*
 * Notification payload for a change, carried as a DataContract holding its Action and, when given,
 * a member id.
 */
namespace SelleZo.Sequence.Obs
{
    using System.Runtime.Serialization;
    using Runtime;

    [DataContract]
    public sealed class ObsChangeNotificationMessage : NotificationMessage
    {
        /// <summary>
        /// Private, so code outside the class must supply an action.
        /// </summary>
        private ObsChangeNotificationMessage()
        { }

        /// <summary>
        /// Leaves MemberId at its default of 0.
        /// </summary>
        public ObsChangeNotificationMessage(ObsChangeAction action)
        {
            this.Action = action;
        }

        public ObsChangeNotificationMessage(ObsChangeAction action, int memberId)
        {
            this.Action = action;
            this.MemberId = memberId;
        }

        [DataMember]
        public ObsChangeAction Action
        {
            get;
            set;
        }

        [DataMember]
        public int MemberId
        {
            get;
            set;
        }
    }
}
