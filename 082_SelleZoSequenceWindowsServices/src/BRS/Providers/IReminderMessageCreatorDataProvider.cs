using System.Collections.Generic;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data Provider for Reminder Message Creator.
	/// </summary>
	public interface IReminderMessageCreatorDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets task's reminders.
		/// </summary>
		IList<Reminder> GetTaskReminders(int numOfServices, int modValue);
		/// <summary>
		/// Updates task's reminders.
		/// </summary>
		void UpdateTaskReminder(long taskInstanceId, int userId, long messageInstanceId, SelleZo.Sequence.Messaging.TaskReminderStatus status);
	}
}
