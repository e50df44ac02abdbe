using System;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>
	/// Carries the task that was fetched or returned.
	/// </summary>
	public class TaskFetchReturnEventArgs : EventArgs
	{
		public TaskFetchReturnEventArgs(TaskInstance taskInstance)
		{
			this.TaskInstance = taskInstance;
		}

		public TaskInstance TaskInstance { get; private set; }
	}
}
