/*
 * Checks an Exchange Web Services account with the Rebex Ews client. Each check opens its own
 * client in a using block, connects and then logs in, so the connection is disposed even when a
 * step throws; exceptions are logged and reported as false. Login resolves the named credential,
 * asks the credential manager provider for a manager for IEwsEmailListenerJobHandler and passes it
 * an EwsWrapper holding the client and the SMTP address, leaving the manager to set up the client.
 */
using System;
using SelleZo.Diagnostics;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using Rebex.Net;
using CredentialDefinition = SelleZo.Sequence.Security.CredentialDefinition;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    sealed class RebexEwsEmailAccountManagementService : IEmailAccountManagementService
	{        
        /// <summary>
        /// Settings are captured once in the constructor and reused on every check, so each call
        /// reconnects with the same server, port, SSL mode and mailbox.
        /// </summary>
        private readonly IServiceProvider provider;
        private readonly string credentialName;
        private readonly string emailServer;
        private readonly int port;
        private readonly SslMode sslMode;
        private readonly string smtpAddress;

        public RebexEwsEmailAccountManagementService(IServiceProvider provider, string credentialName, string emailServer, int port, SslMode sslMode, string smtpAddress)
        {
            this.provider = provider;
            this.credentialName = credentialName;
            this.emailServer = emailServer;
            this.port = port;
            this.sslMode = sslMode;
            this.smtpAddress = smtpAddress;
        }

        bool IEmailAccountManagementService.FolderExists(string folderPath)
		{
            bool folderExists = false;
			try
            {
                using (Ews ewsClient = new Ews())
                {
                    Connect(ewsClient, this.emailServer, this.port, this.sslMode);
                    Login(ewsClient, credentialName, smtpAddress);

                    // Trailing separators are trimmed and both slash kinds split the path, so
                    // "Inbox\Projects/" becomes ["Inbox", "Projects"].
                    var folders = folderPath.TrimEnd('/', '\\').Split('/', '\\');
                    folderExists = this.FolderExists(ewsClient, EwsFolderId.Root, folders, 0);
                }
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return folderExists;
        }

        /// <summary>
        /// Walks one path segment per call: finds folderNames[index] under parentId, then recurses
        /// into that folder with the next index. For ["Inbox", "Projects"], Inbox is found under
        /// the root, index becomes 1 and Projects is searched inside Inbox; after it index is 2,
        /// equal to the length, so true is returned. A missing segment returns false at once.
        /// </summary>
        private bool FolderExists(Ews client, EwsFolderId parentId, string[] folderNames, int index)
        {
            var folder = client.FindFolder(parentId, folderNames[index]);
            if (folder != null)
            {
                if (++index < folderNames.Length)
                {
                    return this.FolderExists(client, folder.Id, folderNames, index);
                }
                else
                    return(true);
            }
            return (false);
        }

        bool IEmailAccountManagementService.Validate()
		{
            bool isValid = false;
			try
            {
                using (var ewsClient = new Ews())
                {
                    Connect(ewsClient, this.emailServer, this.port, this.sslMode);
                    Login(ewsClient, this.credentialName, this.smtpAddress);
                    // Reaching here means connect and login raised no exception; nothing else
                    // about the account is checked.
                    isValid = true;
                }
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return isValid;
		}

        private void Connect(Ews client, string serverHost, int port, SslMode sslMode)
        {
            client.Connect(serverHost, port, sslMode);
        }

        private void Login(Ews client, string credentialName, string smtpAddress)
        {
            var credential = CredentialProvider.Instance.GetCredential(credentialName, provider);
            var manager = CredentialManagerProvider.Instance.GetManager<IEwsEmailListenerJobHandler>(credential);
            var ewsWrapper = new EwsWrapper(client, smtpAddress);
            manager.Configure(ewsWrapper);
        }

        /// <summary>
        /// Carries the open client and a command holding the SMTP address, so the credential
        /// manager can configure the connection through the handler interface.
        /// </summary>
        internal class EwsWrapper : IEwsEmailListenerJobHandler
        {
            public EwsWrapper(Ews client, string smtpAddress)
            {
                Ews = client;
                this.Command = new EmailListenerCommand();
                Command.SmtpAddress = smtpAddress;
            }
            
            public Ews Ews
            {
                get;
                private set;
            }

            public EmailListenerCommand Command
            {
                get;
                private set;
            }
        }
    }
}
