using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
	/// <summary>
	/// The base email listener job handler.
	/// </summary>
	public abstract class EmailListenerJobHandler : ListenerJobHandler<MailMessage>
	{
		/// <summary>
		/// Common base for protocol handlers; adds nothing yet, so subclasses must supply all fetch
		/// and acknowledge logic.
		/// </summary>
		protected EmailListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
			: base(jobDefinition, serviceProvider)
		{
		}
	}
}
