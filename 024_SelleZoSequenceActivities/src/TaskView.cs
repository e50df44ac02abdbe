using System;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Expression view of one task of a task activity instance: the task's message data, its
	/// dates and completion, and the form data of that task.
	/// </summary>
	public sealed class TaskView : MessageView
	{
		private readonly TaskInstance owner;
		private FormDataView data;

		internal TaskView(TaskInstance owner)
			: base(owner)
		{
			this.owner = owner;
		}

		public long TaskInstanceId
		{
			get { return MessageInstanceId; }
		}

		public DateTime? DueDate
		{
			get { return owner.DueDate; }
		}

		public bool HasReminder
		{
			get { return owner.HasReminder; }
		}

		public DateTime? RemindDate
		{
			get { return owner.RemindDate; }
		}

		public bool IsCompleted
		{
			get { return owner.IsCompleted; }
		}

		public DateTime? CompletedAt
		{
			get { return owner.CompletedAt; }
		}

		/// <summary>
		/// The form data of this task (the task's own record of the activity's table).
		/// </summary>
		public FormDataView Data
		{
			get
			{
				if (data == null)
				{
					data = new TaskActivityDataSource(owner).GetFormDataView();
				}
				return data;
			}
		}
	}
}
