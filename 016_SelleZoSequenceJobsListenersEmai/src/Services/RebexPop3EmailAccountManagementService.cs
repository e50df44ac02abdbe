/*
 * Checks a POP3 account with the Rebex Pop3 client by connecting and logging in with the named
 * credential's user name and password inside a using block. Validate logs any exception and
 * returns false, while FolderExists is not supported.
 */
using System;
using SelleZo.Diagnostics;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using Rebex.Net;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    sealed class RebexPop3EmailAccountManagementService : IEmailAccountManagementService
	{        
        private readonly IServiceProvider provider;
        private readonly string credentialName;
        private readonly string emailServer;
        private readonly int port;
        private readonly SslMode sslMode;

        public RebexPop3EmailAccountManagementService(IServiceProvider provider, string credentialName, string emailServer, int port, SslMode sslMode)
        {
            this.provider = provider;
            this.credentialName = credentialName;
            this.emailServer = emailServer;
            this.port = port;
            this.sslMode = sslMode;
        }

        bool IEmailAccountManagementService.FolderExists(string folderPath)
		{
            // This throws instead of returning false, and nothing here catches it, so callers
            // receive the exception rather than a result.
            throw new NotImplementedException(string.Format(Design.Rs.ExFunctionalityNotSupportedForType, "RebexPop3EmailAccountManagementService"));
        }

        bool IEmailAccountManagementService.Validate()
		{
            bool isValid = false;
			try
            {
                using (var pop3Client = new Rebex.Net.Pop3())
                {
                    Connect(pop3Client, this.emailServer, this.port, this.sslMode);
                    Login(pop3Client, this.credentialName);
                    // True only when connect and login complete without throwing; no mailbox
                    // contents are read.
                    isValid = true;
                }
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return isValid;
        }

        private void Connect(Rebex.Net.Pop3 client, string serverHost, int port, SslMode sslMode)
        {
            client.Connect(serverHost, port, sslMode);
        }

        /// <summary>
        /// Login uses the credential's NetworkCredential user name and password directly.
        /// </summary>
        private void Login(Rebex.Net.Pop3 client, string credentialName)
        {
            var credential = CredentialDefinition.GetCredential(provider, credentialName);
            var network = credential.ToNetworkCredential();
            client.Login(network.UserName, network.Password);
        }
    }
}
