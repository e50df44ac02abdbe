/*
 * Registers the email listener command type with the host's handler factories, then builds the job
 * host component through the base factory.
 */
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
	/// <summary>
	/// Job host component factory for email listener.
	/// </summary>
	internal sealed class EmailListenerJobHostComponentFactory : JobHostComponentFactory
	{
		public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
		{
			context.HandlerFactories.RegisterCommand(typeof(EmailListenerCommand));
			return base.CreateComponent(context, config);
		}
	}
}
