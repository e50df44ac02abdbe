/*
 * Turns the reminders that the provider returns for this service's share, given by numOfServices
 * and modValue, into reminder messages. For each reminder it adds a message instance for the user,
 * then records the message id and the Created status on the reminder. bAbort is read before each
 * reminder and stops the loop early. A failed reminder is traced and logged, and the loop moves
 * on. A failure to get the services or the reminder list ends the run with a log entry, and
 * nothing is rethrown to the caller.
 */
using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Turns this instance's share of the due task reminders into reminder messages for their
	/// users, and records the message on each reminder, which the e-mail sender then sends.
	/// </summary>
	public class ReminderMessageCreator : IReminderMessageCreator
	{
		public void CreateReminderMessages(IWorkflowEngine engine, int numOfServices, int modValue, ref bool bAbort)
		{
			try
			{
				var provider = engine.GetDataProviderWithCheck<IReminderMessageCreatorDataProvider>();
				var messaging = engine.GetServiceWithCheck<IMessagingInternalService>();

				foreach (Reminder reminder in provider.GetTaskReminders(numOfServices, modValue))
				{
					// bAbort is passed by ref, so a change made elsewhere is seen before the next
					// reminder, while the current one still finishes.
					if (bAbort)
					{
						break;
					}

					try
					{
						MessageInstance messageInstance = messaging.AddMessageInstance(new RecipientCreationResult(reminder.UserId, Guid.Empty), reminder.UserId, new ReminderMessage());
						// The message is added first; if this update fails, the message exists but
						// the reminder is not marked Created.
						provider.UpdateTaskReminder(reminder.RelatedTaskInstanceId, reminder.UserId, messageInstance.Id, TaskReminderStatus.Created);
					}
					catch (Exception ex)
					{
						// The entry names the task instance and the user, so one failed reminder
						// can be traced.
						string errMsg = string.Format("SEQUENCE Background Runtime Service.\nCreating reminder messages. Failed to create the reminder of task instance {0} for user {1}.", reminder.RelatedTaskInstanceId, reminder.UserId);
						DiagnosticUtility.Runtime.TraceException(errMsg, ex);
						DiagnosticUtility.EventLog.LogError(errMsg, ex);
					}
				}
			}
			catch (Exception ex)
			{
				// Reached when the provider or the messaging service is missing, or when reading
				// the reminders fails.
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nCreating reminder messages.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
