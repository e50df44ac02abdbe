using System.Runtime.Serialization;

namespace SelleZo.Sequence.WindowsServices.Subscription.Notifications
{
	/// <summary>
	/// Defines the subscription action.
	/// </summary>
	[DataContract]
	public enum SubscriptionAction
	{
		/// <summary>
		/// EnumMember makes the value serializable in the data contract; a member without it cannot
		/// be sent.
		/// </summary>
		[EnumMember]
		Added = 0,

		[EnumMember]
		Removed = 1
	}
}
