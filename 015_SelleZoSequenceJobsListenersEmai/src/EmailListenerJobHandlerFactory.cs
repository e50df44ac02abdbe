/*
 * Chooses the email listener job handler from the protocol on the job's command and disposes
 * handlers when the host releases them.
 */
using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
	/// <summary>
	/// Email listener job handler factory.
	/// </summary>
	public class EmailListenerJobHandlerFactory : IJobHandlerFactory
	{
		public IJobHandler GetHandler(JobExecutionContext executionContext)
		{
			IJobHandler jobHandler = null;

			// The definition's command must be an EmailListenerCommand; anything else, including a
			// null command, throws ArgumentException before any handler is built.
			EmailListenerCommand command = executionContext.Definition.Command as EmailListenerCommand;
			if (command == null)
			{
				throw new ArgumentException("executionContext does not contain Definition of type " + typeof(EmailListenerCommand).FullName);
			}

			// A protocol value not matched by a case leaves jobHandler null, and null is returned.
			switch (command.Protocol)
			{
				//IMAP
				case EmailProtocol.Imap:
					jobHandler = new ImapEmailListenerJobHandler(executionContext.Definition, executionContext);
					break;

				//POP3
				case EmailProtocol.Pop3:
					jobHandler = new Pop3EmailListenerJobHandler(executionContext.Definition, executionContext);
					break;

				//EWS
				case EmailProtocol.Ews:
					jobHandler = new EwsEmailListenerJobHandler(executionContext.Definition, executionContext);
					break;

				//Graph: the handler of part 017, which this part doesn't reference
				case EmailProtocol.Graph:
					// The type is resolved by assembly-qualified name with throwOnError set, so a
					// missing type or assembly throws. Its non-public instance constructor gets
					// the definition and the execution context as the service provider.
					jobHandler = (IJobHandler)Activator.CreateInstance(
						Type.GetType("SelleZo.Sequence.Jobs.Listeners.Email.GraphApi.GraphApiEmailListenerJobHandler, SelleZo.Sequence.Jobs.Listeners.Email.GraphApi", true),
						System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { executionContext.Definition, executionContext }, null);
					break;
			}

			return jobHandler;
		}

		/// <summary>
		/// The cast requires a ListenerJobHandler&lt;MailMessage&gt;; any other handler type throws
		/// InvalidCastException.
		/// </summary>
		public void ReleaseHandler(IJobHandler handler)
		{
			((ListenerJobHandler<MailMessage>)handler).Dispose();
		}
	}
}
