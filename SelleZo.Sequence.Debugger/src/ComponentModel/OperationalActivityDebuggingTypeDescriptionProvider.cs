using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// An operational activity's instance adds the key of the record it is bound to.
	/// </summary>
	public class OperationalActivityDebuggingTypeDescriptionProvider : ActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			descriptor.Add(InstanceCategory, "Data key", () => activityInstance.DataKeyValue);
		}

		/// <summary>
		/// One line a message of the instance: its recipient, subject and send status.
		/// </summary>
		protected static void AddMessages(DebuggingTypeDescriptor descriptor, ActivityInstance activityInstance)
		{
			foreach (MessageInstance message in activityInstance.MessagesInstances)
			{
				MessageInstance shown = message;
				descriptor.Add("Messages", "Message " + message.Id, () => DebuggingTypeDescriptor.Text(shown.To) + ": " + shown.Subject + " (" + shown.SendStatus + ")");
			}
		}
	}
}
