/*
 * Data contract carrying a reminder's due date, its reminder mode and the id of its related
 * instance.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Flowtime.Services.Messages
{
	[DataContract]
	public class TaskReminderData
	{
		[DataMember]
		public DateTime DueDate { get; set; }

		[DataMember]
		public TaskReminderMode Mode { get; set; }

		[DataMember]
		public long RelatedInstanceId { get; set; }
	}
}
