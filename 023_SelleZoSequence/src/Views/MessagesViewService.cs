using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The current user's messages and tasks (the portal's inbox): the message instances addressed
	/// to the user, read through the execution service (the workflow instances and their activity
	/// instances) and the messaging service (each message activity's messages). The view type
	/// keeps the open messages (Inbox, InProgress), the closed ones (Completed), those of aborted
	/// instances (Terminated), those the user last updated (MyActions) or all; the item type keeps
	/// tasks (Task), notifications (Notification) or both (All, Inbox). Each row holds Id,
	/// MessageType, Subject, Body, FromId, From, ToId, To, CreatedAt, DueDate, CompletedAt, IsRead,
	/// Importance, HasAttachments, FormLink, Hyperlink, WorkflowInstanceId, ActivityInstanceId,
	/// ActivityName, WorkflowSpaceId, WorkflowName, fldMessageBehaviorType, fldEmployeeCode (the user
	/// who fetched a queue task, 0 if none) and the values of the propagation fields under their
	/// names. The search string keeps the rows whose subject, body or sender contains it, SearchFrom,
	/// SearchSubject and SearchBody the rows whose sender, subject or body contains theirs, the
	/// period the messages created in it (Custom: from FromDate to ToDate), the filter fields the
	/// rows holding their values, the filter expression the rows it holds for
	/// (<see cref="ViewRows.MatchesFilter"/>); with IncludeReminders a task's reminder message is
	/// listed after it (see <see cref="WithReminder"/>); newest first unless the settings say otherwise. A message sent
	/// outside a workflow instance belongs to no activity instance, so no list reads it.
	/// A host lists it under sequence.engine/services.
	/// </summary>
	public class MessagesViewService : WorkflowEngineService, IMessageViewService, IMessagesColumnValuesViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new MessagesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			return ViewRows.Page(SelectRows(settings), settings, "Id", ListSortDirection.Descending);
		}

		public List<object> GetColumnValues(string columnName, ViewSettings settings)
		{
			return SelectRows(settings).Select(r => { object v; return r.TryGetValue(columnName, out v) ? v : null; })
				.Distinct().ToList();
		}

		private List<Dictionary<string, object>> SelectRows(ViewSettings settings)
		{
			int userId = Engine.GetCurrentUserWithCheck().UserId;
			return SelectRows(Engine, settings as MessagesViewSettings ?? new MessagesViewSettings(), userId, m => m.ToId == userId);
		}

		/// <summary>
		/// The rows of the messages the recipient test keeps, under the settings' filters; the group
		/// messages view reads the same way.
		/// </summary>
		internal static List<Dictionary<string, object>> SelectRows(IWorkflowEngine engine, MessagesViewSettings messages, int userId, Func<MessageInstance, bool> isRecipient)
		{
			var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
			DateTime from, to;
			GetPeriod(messages, engine.GetEngineTime(), out from, out to);

			var rows = new List<Dictionary<string, object>>();
			foreach (WorkflowInstance instance in execution.SelectWorkflowInstance(new WorkflowInstanceSelectArguments()))
			{
				WorkflowSpace space = instance.Workflow.Space;
				if (messages.WorkflowSpaceId != Guid.Empty && (space == null || space.Id != messages.WorkflowSpaceId))
					continue;

				foreach (ActivityInstance activityInstance in instance.ActivityInstances)
				{
					if (!activityInstance.IsMessageOwner)
						continue;

					foreach (MessageInstance message in activityInstance.MessagesInstances.SelectMany(m => WithReminder(m, messages.IncludeReminders)))
					{
						if (!isRecipient(message) || !IsOfView(message, instance, messages.MessageInstanceViewType, userId)
							|| !IsOfItemType(message.MessageType, messages.MessageInstanceViewItemType)
							|| message.CreatedAt < from || message.CreatedAt > to)
							continue;

						var task = message as TaskInstance;
						string sender = message.From != null ? message.From.DisplayName : null;
						if (!(ViewRows.Contains(message.Subject, messages.SearchString) || ViewRows.Contains(message.Body, messages.SearchString) || ViewRows.Contains(sender, messages.SearchString))
							|| !ViewRows.Contains(sender, messages.SearchFrom) || !ViewRows.Contains(message.Subject, messages.SearchSubject) || !ViewRows.Contains(message.Body, messages.SearchBody))
							continue;

						var row = new Dictionary<string, object>
						{
							{ "Id", message.Id },
							{ "MessageType", message.MessageType },
							{ "Subject", message.Subject },
							{ "Body", message.Body },
							{ "FromId", message.FromId },
							{ "From", sender },
							{ "ToId", message.ToId },
							{ "To", message.To != null ? message.To.DisplayName : null },
							{ "CreatedAt", message.CreatedAt },
							{ "DueDate", task != null ? task.DueDate : null },
							{ "CompletedAt", message.Metadata.CompletedAt },
							{ "IsRead", message.IsRead },
							{ "Importance", message.Importance },
							{ "HasAttachments", message.HasAttachments },
							{ "FormLink", message.FormLink },
							{ "Hyperlink", message.Hyperlink },
							{ "WorkflowInstanceId", instance.Id },
							{ "ActivityInstanceId", activityInstance.Id },
							{ "ActivityName", activityInstance.Activity != null ? activityInstance.Activity.Name : null },
							{ "WorkflowSpaceId", space != null ? space.Id : Guid.Empty },
							{ "WorkflowName", space != null ? space.Name : instance.Workflow.Name },
							{ "fldMessageBehaviorType", message.MessageBehaviorType },
							{ "fldEmployeeCode", activityInstance.FetchedById ?? 0 }
						};

						if (messages.PropagationFields != null)
						{
							foreach (string name in messages.PropagationFields)
							{
								object value;
								row[name] = instance.Variables.TryGetValue(name, out value) ? value : null;
							}
						}

						if (ViewRows.MatchesFilterFields(row, messages.FilterFields) && ViewRows.MatchesFilter(row, messages.FilterExpression))
							rows.Add(row);
					}
				}
			}
			return rows;
		}

		static readonly Guid ReminderType = new ReminderMessage().CustomType;

		/// <summary>
		/// A step's message as a list reads it: with reminders, a task is followed by the reminder
		/// message of its recipient's reminder (once one was sent); without, a reminder message is
		/// left out.
		/// </summary>
		private static IEnumerable<MessageInstance> WithReminder(MessageInstance message, bool includeReminders)
		{
			if (!includeReminders)
			{
				if (message.CustomType != ReminderType)
					yield return message;
				yield break;
			}

			yield return message;
			var task = message as TaskInstance;
			TaskReminderInstance reminder = task != null ? TaskReminderInstance.GetInstance(task, task.ToId) : null;
			if (reminder != null && reminder.MessageInstance != null)
				yield return reminder.MessageInstance;
		}

		private static bool IsOfView(MessageInstance message, WorkflowInstance instance, MessageInstanceViewType viewType, int userId)
		{
			switch (viewType)
			{
				case MessageInstanceViewType.Inbox:
				case MessageInstanceViewType.InProgress:
					return !message.IsClosed;
				case MessageInstanceViewType.Completed:
					return message.IsClosed;
				case MessageInstanceViewType.Terminated:
					return instance.Status == WorkflowInstanceStatus.Aborted;
				case MessageInstanceViewType.MyActions:
					return message.Metadata.UpdatedById == userId;
				default:
					return true;
			}
		}

		private static bool IsOfItemType(MessageType type, MessageInstanceViewItemType itemType)
		{
			switch (itemType)
			{
				case MessageInstanceViewItemType.Task:
					return type == MessageType.Task;
				case MessageInstanceViewItemType.Notification:
					return type == MessageType.Notification;
				default:
					return true;
			}
		}

		/// <summary>
		/// The creation times a period keeps, counted from today's date; weeks start on the current
		/// culture's first day of the week.
		/// </summary>
		private static void GetPeriod(MessagesViewSettings messages, DateTime now, out DateTime from, out DateTime to)
		{
			DateTime today = now.Date;
			DateTime week = today.AddDays(-(((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
			DateTime month = new DateTime(today.Year, today.Month, 1);
			from = DateTime.MinValue;
			to = DateTime.MaxValue;
			switch (messages.Period)
			{
				case ViewSettingsPeriod.Today:
					from = today; to = today.AddDays(1).AddTicks(-1); break;
				case ViewSettingsPeriod.Yesterday:
					from = today.AddDays(-1); to = today.AddTicks(-1); break;
				case ViewSettingsPeriod.ThisWeek:
					from = week; to = week.AddDays(7).AddTicks(-1); break;
				case ViewSettingsPeriod.LastWeek:
					from = week.AddDays(-7); to = week.AddTicks(-1); break;
				case ViewSettingsPeriod.ThisMonth:
					from = month; to = month.AddMonths(1).AddTicks(-1); break;
				case ViewSettingsPeriod.LastMonth:
					from = month.AddMonths(-1); to = month.AddTicks(-1); break;
				case ViewSettingsPeriod.Custom:
					from = messages.FromDate; to = messages.ToDate; break;
			}
		}
	}
}
