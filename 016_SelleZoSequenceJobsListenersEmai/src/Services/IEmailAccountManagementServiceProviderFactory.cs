/*
 * Declares a factory returning an account service chosen from protocol, credential, server, port,
 * SSL mode and SMTP address.
 */
namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    interface IEmailAccountManagementServiceProviderFactory
    {
        IEmailAccountManagementService GetEmailAccountManagementService(EmailProtocol protocol, string credentialName, string emailServer, int port, SslMode sslMode, string smtpAddress);
    }
}
