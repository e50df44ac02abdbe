using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its message store, kept in memory for the life of the process: the message
	/// instances the messaging service creates (numbered from 500, each new one not sent), their attachments, and the
	/// task reminders (by task instance and user). A message is read, closed, opened and recalled (removed) by its id.
	/// Listed by name (the class is internal, as the store contracts are): "SystemDatabase.MemoryMessagingDataProvider,
	/// SystemDatabase". Each engine start (Initialize) starts from an empty store. Members no job reaches are not served.
	/// </summary>
	internal sealed class MemoryMessagingDataProvider : IMessagingDataProvider
	{
		static readonly object SyncRoot = new object();
		static readonly List<MessageInstanceMetadata> messages = new List<MessageInstanceMetadata>();
		static readonly List<MessageAttachmentInstanceMetadata> attachments = new List<MessageAttachmentInstanceMetadata>();
		static readonly Dictionary<Tuple<long, int>, TaskReminderInstanceMetadata> reminders = new Dictionary<Tuple<long, int>, TaskReminderInstanceMetadata>();
		static readonly Dictionary<long, List<RecipientCreationResult>> breadCrumbs = new Dictionary<long, List<RecipientCreationResult>>();
		static long lastId = 499;

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its message store does not serve this."); }

		/// <summary>The message instances held, in creation order.</summary>
		public static IList<MessageInstanceMetadata> Messages
		{
			get { lock (SyncRoot) return messages.ToList(); }
		}

		/// <summary>The message attachments held, in creation order.</summary>
		public static IList<MessageAttachmentInstanceMetadata> Attachments
		{
			get { lock (SyncRoot) return attachments.ToList(); }
		}

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				messages.Clear();
				attachments.Clear();
				reminders.Clear();
				breadCrumbs.Clear();
				lastId = 499;
			}
		}

		public void CreateMessageInstance(MessageInstanceMetadata data)
		{
			lock (SyncRoot)
			{
				data.Id = ++lastId;
				data.SendStatus = SendStatus.NotSent;
				messages.Add(data);
			}
		}

		public MessageInstanceMetadata GetMessageInstance(long messageInstanceId) { lock (SyncRoot) return messages.FirstOrDefault(m => m.Id == messageInstanceId); }
		public IEnumerable<MessageInstanceMetadata> GetMessageInstances(long activityInstanceId) { lock (SyncRoot) return messages.Where(m => m.ActivityInstanceId == activityInstanceId).ToList(); }

		public void UpdateReadStatus(long messageInstanceId, bool isRead) { GetMessageInstance(messageInstanceId).IsRead = isRead; }
		public void CloseMessageInstance(long messageInstanceId, DateTime completionDate) { GetMessageInstance(messageInstanceId).CompletedAt = completionDate; }
		public void OpenMessageInstance(long messageInstanceId) { GetMessageInstance(messageInstanceId).CompletedAt = null; }
		public void CreateMessageAttachmentInstance(MessageAttachmentInstanceMetadata data) { lock (SyncRoot) attachments.Add(data); }
		// The task instance saves the metadata object the store holds.
		public void UpdateTaskInstance(MessageInstanceMetadata metadata) { }
		public void RecallMessageInstance(long messageInstanceId, int recallerId, string recallSubject, string recallBody, DateTime recallDate) { lock (SyncRoot) messages.RemoveAll(m => m.Id == messageInstanceId); }

		public IEnumerable<MessageAttachmentInstanceMetadata> GetMessageAttachmentInstances(MessageInstance messageInstance)
		{
			lock (SyncRoot) return attachments.Where(a => a.MessageInstanceId == messageInstance.Id).ToList();
		}

		// The store keeps each attachment's content with it.
		public void LoadMessageAttachmentInstanceContent(MessageAttachmentInstanceMetadata data) { }

		public TaskReminderInstanceMetadata GetTaskReminderInstance(long taskInstanceId, int userId)
		{
			lock (SyncRoot)
			{
				TaskReminderInstanceMetadata reminder;
				return reminders.TryGetValue(Tuple.Create(taskInstanceId, userId), out reminder) ? reminder : null;
			}
		}

		public TaskReminderInstanceMetadata GetTaskReminderInstanceByMessageInstance(long messageInstanceId, int userId)
		{
			lock (SyncRoot) return reminders.Values.FirstOrDefault(r => r.MessageInstanceId == messageInstanceId && r.UserId == userId);
		}

		public void UpdateTaskReminderInstance(TaskReminderInstanceMetadata data) { lock (SyncRoot) reminders[Tuple.Create(data.RelatedTaskInstanceId, data.UserId)] = data; }
		public void DeleteTaskReminderInstance(long taskInstanceId, int userId) { lock (SyncRoot) reminders.Remove(Tuple.Create(taskInstanceId, userId)); }

		public IEnumerable<RecipientCreationResult> CreateDepartmentRecipient(int departmentId, byte escalationLevel, int organizationRoleId, bool loadBalancing) { throw NotServed(); }
		public IEnumerable<RecipientCreationResult> CreateObsRoleRecipient(ObsRoleRecipient recipient) { throw NotServed(); }
		public int? CalculateLoadBalancingRecipient(XDocument recipientIds) { throw NotServed(); }
		public void RecallMessageInstanceOrganization(long messageInstanceId, int organizationId) { throw NotServed(); }

		// An activity instance's recipient bread crumbs: the recipients saved to be replayed (the store holds no user's
		// calendar or time zone, so a replayed recipient has neither).
		public void ClearRecipientBreadCrumbs(long activityInstanceId) { lock (SyncRoot) breadCrumbs.Remove(activityInstanceId); }

		public void AddRecipientBreadCrumb(long workflowInstanceId, long activityInstanceId, int userId, int organizationId, string email, Guid messageBehaviorType, int createdById, int createdByOriginalId, MessageSource source)
		{
			lock (SyncRoot)
			{
				List<RecipientCreationResult> recipients;
				if (!breadCrumbs.TryGetValue(activityInstanceId, out recipients))
					breadCrumbs[activityInstanceId] = recipients = new List<RecipientCreationResult>();
				recipients.Add(new RecipientCreationResult(userId, email, messageBehaviorType, organizationId, SelleZo.Sequence.Obs.EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Local, createdById, createdByOriginalId, source));
			}
		}

		public IEnumerable<RecipientCreationResult> GetRecipientsFromRecipientBreadCrumbs(long activityInstanceId)
		{
			lock (SyncRoot)
			{
				List<RecipientCreationResult> recipients;
				return breadCrumbs.TryGetValue(activityInstanceId, out recipients) ? recipients.ToList() : new List<RecipientCreationResult>();
			}
		}

		public void FetchTaskInstance(long activityInstanceId, long taskInstanceId) { throw NotServed(); }
		public void ReturnTaskInstance(long activityInstanceId, long taskInstanceId) { throw NotServed(); }
		public void UpdateReturnedTaskInstances(long taskInstanceId) { throw NotServed(); }
		public TaskReminderInstanceMetadata GetLastDefinedTaskReminderInstanceOfUser(int userId) { throw NotServed(); }
		public void AddTaskReminderInstanceBreadCrumbs(long workflowInstanceId, long activityInstanceId, TaskReminderInstanceMetadata data) { throw NotServed(); }
		public void DeleteTaskReminderInstanceBreadCrumbs(long activityInstanceId, int userId) { throw NotServed(); }
		public IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesFromBreadCrumbs(long activityInstanceId, DateTime now) { throw NotServed(); }
		public IEnumerable<TaskReminderInstanceMetadata> GetTaskReminderInstancesForBreadCrumbs(long activityInstanceId, DateTime now) { throw NotServed(); }
	}
}
