using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The distribution's (064) message sender, over a notification service of the test's own
	/// that keeps what it is given to send, for a station whose context holds the message and
	/// timing options.
	/// </summary>
	public class JobsDistributionTests
	{
		public sealed class KeepingNotificationService : INotificationService
		{
			public readonly List<NotificationMessage> Sent = new List<NotificationMessage>();

			public event EventHandler<NotificationEventArgs> Receive;

			public void Notify(NotificationMessage message) { Sent.Add(message); }

			public void Dispose() { }
		}

		sealed class Context : IStationContext
		{
			public MessageOptions MessageOptions { get; set; }
			public CancellationToken CancellationToken { get { return CancellationToken.None; } }
			public IStationDetails Details { get { return new WorkerStationDetails("worker-1"); } }
			public IStationDetailsComparer StationDetailsComparer { get { return null; } }
			public ILogger Logger { get { return null; } }
			public TimingOptions TimingOptions { get { return TimingOptions.Default; } }
			public void Dispose() { }
		}

		sealed class ReportMessage : Message
		{
		}

		/// <summary>
		/// Sends one message with the retries its station's options allow, as the stations do.
		/// </summary>
		static bool TrySend(INotificationService notifications, MessageOptions options, Message message)
		{
			Type senderType = typeof(MessageOptions).Assembly.GetType("SelleZo.Sequence.Jobs.Distribution.MessageSender", true);
			object sender = Activator.CreateInstance(senderType, notifications, new Context { MessageOptions = options });
			var sent = (Task<bool>)senderType.GetMethod("TrySendAsync").Invoke(sender, new object[] { message, options.MaxSendMessageRetries, CancellationToken.None });
			return sent.Result;
		}

		[Fact]
		public void AMessageIsSentOnceWhenTheOptionsAllowNoRetries()
		{
			var notifications = new KeepingNotificationService();
			var message = new ReportMessage { Sender = new WorkerStationDetails("worker-1") };

			Assert.True(TrySend(notifications, new MessageOptions("jobs", "Default", 0), message));
			Assert.Same(message, Assert.Single(notifications.Sent));
			Assert.Equal("Default", message.GroupName);
			Assert.Equal("worker-1", message.SenderName);
		}
	}
}
