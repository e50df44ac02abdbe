using System;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
	/// <summary>
	/// Defines the message delivery item type.
	/// </summary>
	public enum MessageDeliveryItemType : byte
	{
		/// <summary>
		/// Specifies a mail message delivery methos via direct user email address  (not group) with link included.
		/// </summary>
		SendLink = 0,

		/// <summary>
		/// Specifies a mail message delivery methos via Queue(Mailbox) address via replacing original message with new mail message.
		/// </summary>
		QueueWithMailbox = 1,

		/// <summary>
		/// Specifies a mail message delivery methos via direct user email address (including groups) without link.
		/// </summary>
		EmailOnly = 2
	}

	/// <summary>
	/// Bit flags, so several Outlook actions can be combined in one value; new members need unused
	/// powers of two.
	/// </summary>
	[Flags]
	public enum OutlookActionSupported : byte
	{
		/// <summary>
		/// Value 1 is the lowest bit; Approve together with Decline gives 3.
		/// </summary>
		Approve = 1,

		Decline = 2,

		Monitoring = 4,

		/// <summary>
		/// Approve, Decline, Monitoring and WorkflowStatus together give 15.
		/// </summary>
		WorkflowStatus = 8,

		// Further actions the e-mail sender (part 084) offers in the Outlook actions header.
		Complete = 16,

		Retain = 32,

		Reject = 64
	}

	/// <summary>
	/// Defines the message system sender mode.
	/// </summary>
	public enum MessageSystemSenderMode : byte
	{
		/// <summary>
		/// Specifies that the predefined sender should be used as message sender.
		/// </summary>
		Predefined = 0,

		/// <summary>
		/// Specifies that activity instance creator should be used as message sender.
		/// </summary>
		ActivityInstanceCreator = 1,

		/// <summary>
		/// Specifies that workflow instance creator should be used as message sender.
		/// </summary>
		WorkflowInstanceCreator = 2,

		/// <summary>
		/// Specifies that message sender should be used as message sender.
		/// </summary>
		MessageSender = 3,

		/// <summary>
		/// Specifies that workflow instance owner should be used as message sender.
		/// </summary>
		WorkflowInstanceOwner = 4
	}
}
