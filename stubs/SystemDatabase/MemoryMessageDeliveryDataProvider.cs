using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Data;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the messages the background runtime service (084) sends by e-mail
	/// (the message instances SqlMessageDeliveryDataProvider reads), kept in memory for the life of the engine: the
	/// messages of its "messages" setting ("id:recipient name:e-mail:subject:body", separated by ';'), each an e-mail
	/// only message in HTML, in en-US and the server's time zone, not sent yet. It hands out the messages not sent of
	/// the service's share (id modulo the number of services), each completed by the service's delivery inspector as
	/// SqlMessageDeliveryDataProvider's are (sender address, headers, action link), and keeps the send status and
	/// retries the service writes back (<see cref="Messages"/>). It keeps no delegations (a message goes to its
	/// recipient alone) and no message templates (its messages name none).
	/// </summary>
	public sealed class MemoryMessageDeliveryDataProvider : IMessageDeliveryDataProvider, IMessageDeliveryDataProviderInspectorBuilder
	{
		readonly List<MessageDeliveryItem> messages = new List<MessageDeliveryItem>();
		IMessageDeliveryItemInspector inspector;

		/// <summary>
		/// The stored messages, each with its send status and retries.
		/// </summary>
		public IList<MessageDeliveryItem> Messages
		{
			get { lock (messages) return messages.ToList(); }
		}

		public void Initialize(NameValueCollection config)
		{
			foreach (string entry in (config["messages"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(new[] { ':' }, 5);
				messages.Add(new MessageDeliveryItem
				{
					Id = long.Parse(parts[0]), ToName = parts[1], Email = parts[2], Subject = parts[3], Body = parts[4],
					Format = MessageFormat.Html, MessageDeliveryItemType = MessageDeliveryItemType.EmailOnly, SendStatus = SendStatus.NotSent
				});
			}
		}

		void IMessageDeliveryDataProviderInspectorBuilder.BuildInspector(IServiceProviderEx serviceProvider, IMessageTemplateProvider emailTemplateProvider, EmailSenderInfo emailSenderInfo, MessageSendingConfiguration messageSendingConfiguration)
		{
			inspector = new MessageDeliveryItemInspector(serviceProvider, emailTemplateProvider, emailSenderInfo, messageSendingConfiguration);
		}

		public MessageDeliveryItemCollection GetNotDeliveredMessages(int numOfServices, int modValue, int pageSize = 0)
		{
			var items = new MessageDeliveryItemCollection();
			List<MessageDeliveryItem> found;
			lock (messages)
			{
				found = messages.Where(m => m.SendStatus == SendStatus.NotSent && m.Id % numOfServices == modValue).OrderBy(m => m.Id)
					.Take(pageSize > 0 ? pageSize : int.MaxValue).ToList();
			}
			foreach (MessageDeliveryItem message in found)
			{
				var item = new MessageDeliveryItem
				{
					Id = message.Id, ToName = message.ToName, Email = message.Email, Subject = message.Subject, Body = message.Body,
					Format = message.Format, MessageDeliveryItemType = message.MessageDeliveryItemType, SendStatus = message.SendStatus,
					SendRetries = message.SendRetries, ActivityInstanceId = message.ActivityInstanceId,
					Language = new CultureInfo("en-US", false), TimeZone = TimeZoneInfo.Local, Attachments = new List<MessageAttachmentDeliveryItem>()
				};
				if (inspector != null)
				{
					inspector.OnMessageDeliveryItemCreating(item);
				}
				items.Add(item);
			}
			return items;
		}

		public MessageDelegateItemCollection GetDelegateEmails(long messageInstanceId)
		{
			return new MessageDelegateItemCollection();
		}

		public void UpdateSendStatus(long messageInstanceId, SendStatus status, int sendRetries)
		{
			lock (messages)
			{
				foreach (MessageDeliveryItem message in messages.Where(m => m.Id == messageInstanceId))
				{
					message.SendStatus = status;
					message.SendRetries = sendRetries;
				}
			}
		}

		public void UpdateSendStatusByActivityInstance(long activityInstanceId, SendStatus status, int sendRetries)
		{
			lock (messages)
			{
				foreach (MessageDeliveryItem message in messages.Where(m => m.ActivityInstanceId == activityInstanceId))
				{
					message.SendStatus = status;
					message.SendRetries = sendRetries;
				}
			}
		}

		public string GetMessageTemplate(string name, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
