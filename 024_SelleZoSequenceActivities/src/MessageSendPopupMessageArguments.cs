using System;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Input data that asks a message or task activity instance to send its pop-up message: the
	/// activity creates the message instances of the given message.
	/// </summary>
	[Serializable]
	public sealed class MessageSendPopupMessageArguments
	{
		private readonly Message message;

		public MessageSendPopupMessageArguments(Message message)
		{
			this.message = message;
		}

		public Message Message
		{
			get { return message; }
		}
	}
}
