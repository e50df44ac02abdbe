namespace SelleZo.Sequence.Diagnostics.Exceptions
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// A debugger is already attached to the workflow instance; the debugger pages show its message.
	/// </summary>
	[Serializable]
	public class WorkflowInstanceAlreadyAttachedException : InvalidOperationException
	{
		public WorkflowInstanceAlreadyAttachedException()
		{
		}

		public WorkflowInstanceAlreadyAttachedException(string message)
			: base(message)
		{
		}

		public WorkflowInstanceAlreadyAttachedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected WorkflowInstanceAlreadyAttachedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
