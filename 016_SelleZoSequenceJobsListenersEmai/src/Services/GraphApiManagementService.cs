/*
 * Checks an email account through the Graph API wrapper. The constructor resolves the named
 * credential as a token credential and builds the wrapper with a command carrying the mailbox SMTP
 * address. Both checks block on async wrapper calls, report true only for a non-null result, and
 * log any exception and report false.
 */
using System;
using SelleZo.Diagnostics;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Jobs.Listeners.Email.GraphApi;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
	sealed class GraphApiManagementService : IEmailAccountManagementService
	{        
        private GraphApiWrapper GraphApi;
        public GraphApiManagementService(IServiceProvider provider, string credentialName, string smtpAddress)
        {
            // If the credential is not an ITokenBasedCredential, the as cast yields null and that
            // null is passed on to the wrapper.
            var token = CredentialProvider.Instance.GetCredential(credentialName, provider) as ITokenBasedCredential;
            this.GraphApi = new GraphApiWrapper(token, new EmailListenerCommand() { SmtpAddress = smtpAddress });
        }
		bool IEmailAccountManagementService.Validate()
		{
            bool isValid = false;
			try
            {
                // GetAwaiter().GetResult() blocks until the call finishes and rethrows its
                // exception directly, where the catch below logs it.
                var messages = GraphApi.GetMessageList("inbox").GetAwaiter().GetResult();
                if (messages != null)
                    isValid = true;
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return isValid;
		}

		bool IEmailAccountManagementService.FolderExists(string folderPath)
		{
            bool folderExists = false;
			try
            {
                var mailFolder = GraphApi.GetMailFolder(folderPath).GetAwaiter().GetResult();
                if (mailFolder != null)
                    folderExists = true;
            }
            catch (Exception ex)
            {
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
            return folderExists;
        }
    }
}
