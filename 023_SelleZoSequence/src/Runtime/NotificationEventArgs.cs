/*
 * Notification data passed to event handlers. The event args pair an origination with a message.
 * The message is a data contract carrying sender, recipient, scope and untyped user data, and the
 * generic subclass adds a typed Value on top of these.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Provides information about a notification, such as its origination and message.
	/// </summary>
	public sealed class NotificationEventArgs : EventArgs
	{
		public NotificationEventArgs(NotificationMessageOrigination origination, NotificationMessage message)
		{
			this.Origination = origination;
			this.Message = message;
		}

		public NotificationMessageOrigination Origination
		{
			get;
		}

		public NotificationMessage Message
		{
			get;
		}
	}

	/// <summary>
	/// Represents a notification message
	/// </summary>
	[DataContract(Namespace = "http://vendor.example/sequence/2008/03/notifications")]
	public class NotificationMessage
	{
		public NotificationMessage()
		{
		}

		/// <summary>
		/// Only the scope is set here; sender, recipient and user data stay null until assigned.
		/// </summary>
		public NotificationMessage(string scope)
		{
			this.Scope = scope;
		}

		[DataMember]
		public string SenderName
		{
			get; set;
		}

		[DataMember]
		public string RecepientName
		{
			get; set;
		}

		[DataMember]
		public string Scope
		{
			get;
			set;
		}
		
		/// <summary>
		/// This member is typed as object, so the data contract serializer can handle its runtime
		/// type only if that type is known to the serializer.
		/// </summary>
		[DataMember]
		public object UserData
		{
			get;
			set;
		}
	}

	[DataContract(Namespace = "http://vendor.example/sequence/2008/03/notifications")]
	public sealed class NotificationMessage<T> : NotificationMessage
	{
		public NotificationMessage()
		{
		}

		/// <summary>
		/// Sets the scope through the base constructor; Value keeps its default until assigned.
		/// </summary>
		public NotificationMessage(string scope) : base(scope)
		{
		}

		[DataMember]
		public T Value
		{
			get;
			set;
		}
	} 
}
