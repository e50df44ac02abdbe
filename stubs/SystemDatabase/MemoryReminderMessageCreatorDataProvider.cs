using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of task reminders, for the background runtime service's reminder
	/// message creator (084), kept in memory for the life of the engine: the reminders of its "reminders" setting
	/// ("task instance id:workflow instance id:user id:due date (ISO 8601, engine time):task subject", separated by ';'),
	/// each pending, for the inbox and e-mail. It hands out the reminders of the service's share (task instance id
	/// modulo the number of services) that are due by the engine's time and have no message yet, and keeps the
	/// message and status the creator writes back.
	/// </summary>
	public sealed class MemoryReminderMessageCreatorDataProvider : IReminderMessageCreatorDataProvider
	{
		readonly List<Reminder> reminders = new List<Reminder>();

		public void Initialize(NameValueCollection config)
		{
			foreach (string entry in (config["reminders"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(new[] { ':' }, 4);
				int subject = parts[3].LastIndexOf(':');
				DateTime dueDate = DateTime.Parse(parts[3].Substring(0, subject), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				reminders.Add(new Reminder(reminders.Count + 1, long.Parse(parts[1]), long.Parse(parts[0]), int.Parse(parts[2]), dueDate,
					TaskReminderMode.InboxAndEmail, null, TaskReminderStatus.Pending, dueDate, dueDate, parts[3].Substring(subject + 1)));
			}
		}

		public IList<Reminder> GetTaskReminders(int numOfServices, int modValue)
		{
			DateTime now = WorkflowRuntime.Engine.GetEngineTime();
			lock (reminders)
			{
				return reminders.Where(r => r.MessageInstanceId == null && r.Status == TaskReminderStatus.Pending && r.DueDate <= now
					&& r.RelatedTaskInstanceId % numOfServices == modValue).ToList();
			}
		}

		public void UpdateTaskReminder(long taskInstanceId, int userId, long messageInstanceId, TaskReminderStatus status)
		{
			lock (reminders)
			{
				foreach (Reminder reminder in reminders.Where(r => r.RelatedTaskInstanceId == taskInstanceId && r.UserId == userId))
				{
					reminder.MessageInstanceId = messageInstanceId;
					reminder.Status = status;
					reminder.UpdatedAt = WorkflowRuntime.Engine.GetEngineTime();
				}
			}
		}
	}
}
