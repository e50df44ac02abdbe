using System;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Controller of a message activity instance, which can send (another) message.
	/// </summary>
	public abstract class MessageActivityController : ActivityController
	{
		protected MessageActivityController(ActivityInstance activityInstance, IServiceProvider container)
			: base(activityInstance, container)
		{
		}

		protected abstract bool CanCreateMessageView(bool isPostBack);

		protected abstract void SendMessage(Message message, bool sendAnother);
	}
}
