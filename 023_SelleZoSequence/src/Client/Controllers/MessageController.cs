using System;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Controller of a single message instance (a task of the inbox...).
	/// </summary>
	public class MessageController : Controller
	{
		public MessageController(MessageInstance messageInstance, IServiceProvider container)
			: base(container)
		{
			MessageInstance = messageInstance;
		}

		public MessageInstance MessageInstance { get; }

		public long MessageInstanceId
		{
			get { return MessageInstance.Id; }
		}
	}
}
