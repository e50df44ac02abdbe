/*
 * Checks an IMAP account with the Rebex Imap client. Each check creates its own client in a using
 * block, connects, logs in with the user name and password from the named credential, and disposes
 * the client afterwards. Any exception is logged and turns into a false result.
 */
using System;
using SelleZo.Diagnostics;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using Rebex.Net;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    sealed class RebexIMapEmailAccountManagementService : IEmailAccountManagementService
	{        
        private readonly IServiceProvider provider;
        private readonly string credentialName;
        private readonly string emailServer;
        private readonly int port;
        private readonly SslMode sslMode;

        public RebexIMapEmailAccountManagementService(IServiceProvider provider, string credentialName, string emailServer, int port, SslMode sslMode)
        {
            this.provider = provider;
            this.credentialName = credentialName;
            this.emailServer = emailServer;
            this.port = port;
            this.sslMode = sslMode;
        }

        bool IEmailAccountManagementService.FolderExists(string folderPath)
		{
            bool folderExists = false;
			try
            {
                using (Rebex.Net.Imap imapClient = new Rebex.Net.Imap())
                {
                    Connect(imapClient, this.emailServer, this.port, this.sslMode);
                    Login(imapClient, this.credentialName);
                    // The whole path is passed to the client unchanged, so separator handling is
                    // left to the IMAP client and server.
                    folderExists = imapClient.FolderExists(folderPath);
                }
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return folderExists;
		}

        bool IEmailAccountManagementService.Validate()
		{
            bool isValid = false;
			try
            {
                using (var imapClient = new Rebex.Net.Imap())
                {
                    Connect(imapClient, this.emailServer, this.port, this.sslMode);
                    Login(imapClient, this.credentialName);
                    // Validation succeeds when connect and login both complete without throwing.
                    isValid = true;
                }
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return isValid;
        }

        private void Connect(Rebex.Net.Imap client, string serverHost, int port, SslMode sslMode)
        {
            client.Connect(serverHost, port, sslMode);
        }

        /// <summary>
        /// Converts the stored credential to a NetworkCredential and logs in with its user name and
        /// password, unlike the EWS service, which hands the client to a credential manager.
        /// </summary>
        private void Login(Rebex.Net.Imap client, string credentialName)
        {
            var credential = CredentialDefinition.GetCredential(provider, credentialName);
            var network = credential.ToNetworkCredential();
            client.Login(network.UserName, network.Password);
        }
    }
}
