using System;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>Defines the metadata of a task reminder entry.</summary>
	internal sealed class TaskReminderInstanceMetadata
	{
		/// <summary>Gets or sets the associated task instance id.</summary>
		internal long RelatedTaskInstanceId { get; set; }

		/// <summary>Gets or sets the recipient user id.</summary>
		internal int UserId { get; set; }

		/// <summary>Gets or sets the task instance due date.</summary>
		internal DateTime DueDate { get; set; }

		/// <summary>Gets or sets the task reminder mode.</summary>
		internal TaskReminderMode Mode { get; set; }

		/// <summary>Gets or sets the associated message instance id.</summary>
		internal long? MessageInstanceId { get; set; }

		/// <summary>Gets or sets the <see cref="TaskReminderStatus" /> of the <see cref="TaskReminderInstanceMetadata" />.</summary>
		internal TaskReminderStatus Status { get; set; }

		/// <summary>Gets or sets the creation date of the entry.</summary>
		internal DateTime CreatedAt { get; set; }

		/// <summary>Gets or sets the update date of the entry.</summary>
		internal DateTime UpdatedAt { get; set; }
	}
}
