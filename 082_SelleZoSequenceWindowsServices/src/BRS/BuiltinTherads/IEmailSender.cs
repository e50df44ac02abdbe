using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Messaging.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Email sender interface
	/// </summary>
	public interface IEmailSender
	{
		/// <summary>
		/// Sends emails.
		/// </summary>
		void SendEmails(IWorkflowEngine engine, int numOfServices, int modValue, EmailSenderInfo emailSenderInfo, MessageSendingConfiguration messageSendingConfiguration, ref bool bAbort);
	}
}
