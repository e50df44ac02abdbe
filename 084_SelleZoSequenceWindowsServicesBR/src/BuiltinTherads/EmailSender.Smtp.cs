using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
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
		/// the configured user name and password, or none. When the thread names no server, it uses
		/// the system's default SMTP connection (the e-mail part's connections, 070) and its credential.
		/// </summary>
		private SmtpClient GetSmtpClient(IWorkflowEngine engine, MessageSendingConfiguration messageSendingConfiguration)
		{
			if (!messageSendingConfiguration.UseSmtpSettingsFromEmailSenderThreadConfiguration)
			{
				var connection = SmtpConnectionDefinition.GetConnections(engine).First(c => c.Default);
				var defaultClient = new SmtpClient(connection.Server, connection.Port);
				defaultClient.EnableSsl = connection.Ssl;
				defaultClient.Credentials = CredentialDefinition.GetCredential(engine, connection.CredentialName).ToNetworkCredential();
				return defaultClient;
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
