/*
 * Chooses the mailbox account service for a protocol. IMAP and POP3 get the credential, server,
 * port and SSL mode, EWS also gets the SMTP address, and Graph gets only the credential and SMTP
 * address. Every service it creates receives the provider given at construction.
 */
using System;
using System.Security;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Listeners.Email.Dispatch.Protocol;
using SelleZo.Sequence.Jobs.Listeners.Email.Design;
using SelleZo.Sequence.Jobs.Listeners.Email.Design.Services;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    internal sealed class EmailAccountManagementServiceProviderFactory : IEmailAccountManagementServiceProviderFactory
    {
        private readonly IServiceProvider provider;

        public EmailAccountManagementServiceProviderFactory(IServiceProvider provider)
        {
            this.provider = provider;
        }

        IEmailAccountManagementService IEmailAccountManagementServiceProviderFactory.GetEmailAccountManagementService(EmailProtocol protocol, string credentialName, string emailServer, int port, SslMode sslMode,string smtpAddress)
        {
            IEmailAccountManagementService emailAccountManagementService = null;

            // There is no default branch, so a protocol value outside these four cases leaves the
            // result null, and null is returned as is.
            switch (protocol)
            {
                case EmailProtocol.Imap:
                    emailAccountManagementService = new RebexIMapEmailAccountManagementService(provider, credentialName, emailServer, port, sslMode);
                    break;
                case EmailProtocol.Pop3:
                    emailAccountManagementService = new RebexPop3EmailAccountManagementService(provider, credentialName, emailServer, port, sslMode);
                    break;
                case EmailProtocol.Ews:
                    emailAccountManagementService = new RebexEwsEmailAccountManagementService(provider, credentialName, emailServer, port, sslMode, smtpAddress);
                    break;
                case EmailProtocol.Graph:
                    // Graph ignores the server, port and SSL mode arguments; the designer saves
                    // placeholder values for those fields when Graph is chosen.
                    emailAccountManagementService = new GraphApiManagementService(provider, credentialName, smtpAddress);
                    break;
                
            }

            return emailAccountManagementService;
        }
    }
}
