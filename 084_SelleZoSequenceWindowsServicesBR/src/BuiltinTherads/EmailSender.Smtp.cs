using System;
using System.Net;
using System.Net.Mail;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// The SMTP client the e-mail sender shares for one page of messages.
	/// </summary>
	public partial class EmailSender
	{
		/// <summary>
		/// With a server named in the e-mail sender thread's configuration, the client connects to
		/// that server and port with its SSL and credential settings: the default credentials, or
		/// the configured user name and password, or none. The system's default SMTP connection,
		/// used when the thread names no server, is kept by the e-mail part (070), which is not in
		/// the build yet.
		/// </summary>
		private SmtpClient GetSmtpClient(IWorkflowEngine engine, MessageSendingConfiguration messageSendingConfiguration)
		{
			if (!messageSendingConfiguration.UseSmtpSettingsFromEmailSenderThreadConfiguration)
			{
				throw new NotSupportedException("No SMTP server is set in the e-mail sender thread's configuration, and the system's default SMTP connection (part 070) is not available.");
			}

			var client = new SmtpClient(messageSendingConfiguration.SmtpServer, messageSendingConfiguration.SmtpPort);
			client.EnableSsl = messageSendingConfiguration.EnableSsl;

			if (messageSendingConfiguration.UseDefaultCredentials)
			{
				client.UseDefaultCredentials = true;
			}
			else if (!String.IsNullOrEmpty(messageSendingConfiguration.Username))
			{
				client.Credentials = new NetworkCredential(messageSendingConfiguration.Username, messageSendingConfiguration.Password);
			}

			return client;
		}
	}
}
