using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Graph;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.Listeners.Email.GraphApi
{
    /// <summary>
    /// The GraphApi wrapper class.
    /// </summary>
    sealed class GraphApiWrapper
    {
        private GraphServiceClient graphServiceClient;
        private readonly ITokenBasedCredential tokenBasedCredentials;
        private readonly IUserRequestBuilder currentUserRequestBuilder;
        private readonly EmailListenerCommand command;
        private MailFolder sourceMailFolder;
        private MailFolder destinationMailFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphApiWrapper"/> class.
        /// </summary>
        /// <param name="tokenBasedCredentials">The <see cref="ITokenBasedCredential"/> token based credentials.</param>
        /// <param name="command">The <see cref="EmailListenerCommand"/>.</param>
        /// <exception cref="ArgumentNullException">Will throw if tokenBasedCredentials is null.</exception>
        internal GraphApiWrapper(ITokenBasedCredential tokenBasedCredentials, EmailListenerCommand command)
        {
            // Both arguments are required because the Graph client and the mailbox user are built
            // from them here.
            this.command = command ?? throw new ArgumentNullException(string.Format(
                Rs.ExNullArgumentException,
                nameof(EmailListenerCommand)));

            this.tokenBasedCredentials = tokenBasedCredentials ?? throw new ArgumentNullException(string.Format(
                Rs.ExNullArgumentException,
                nameof(tokenBasedCredentials)));

            this.graphServiceClient = new GraphServiceClient(new ClientCredentialProvider(tokenBasedCredentials), null);
            // The service's address: Graph's own unless the application's settings name another.
            string baseUrl = System.Configuration.ConfigurationManager.AppSettings["GraphApiBaseUrl"];
            if (!string.IsNullOrEmpty(baseUrl)) this.graphServiceClient.BaseUrl = baseUrl;
            // All requests target the mailbox of command.SmtpAddress, not the signed-in user.
            this.currentUserRequestBuilder = this.graphServiceClient.Users[command.SmtpAddress];
        }

        /// <summary>
        /// Gets a <see cref="MailFolder"/> defined by the path specified by folderPath.
        /// </summary>
        /// <param name="folderPath">The path defining a mail folder.</param>
        /// <returns>A <see cref="Task"/> containing resulting Mail folder, null if not found.</returns>
        internal Task<MailFolder> GetMailFolder(string folderPath)
        {
            // Accepts either separator and ignores a trailing one, so "Inbox/Orders/" becomes
            // ["Inbox", "Orders"]. The search starts at the mailbox root (empty parent id).
            var folders = folderPath.TrimEnd('\\', '/').Split('\\', '/');
            return this.FindFolder(string.Empty, folders, 0);
        }

        /// <summary>
        /// Gets a <see cref="MailFolder"/> under a specific parent folder.
        /// </summary>
        /// <param name="parentFolderName">A <see cref="string"/> containing the fully qualified name of the parent Folder.</param>
        /// <param name="folderName">A <see cref="string"/> containing the name of the folder.</param>
        /// <returns>A <see cref="Task"/> containing resulting Mail folder, null if not found.</returns>
        internal async Task<MailFolder> GetMailFolderByParentName(string parentFolderName, string folderName)
        {
            // Get parent folder.
            var parentFolder = await this.GetMailFolder(parentFolderName).ConfigureAwait(false);
            if (parentFolder != null)
            {
                return await this.GetMailFolderByParentId(parentFolder.Id, folderName).ConfigureAwait(false);
            }

            return null;
        }

        /// <summary>
        /// Gets a <see cref="MailFolder"/> under a specific parent folder.
        /// </summary>
        /// <param name="parentFolderId">A <see cref="string"/> containing the parent Folder id.
        /// When Null, the root folder is used as parent.</param>
        /// <param name="folderName">A <see cref="string"/> containing the name of the folder.</param>
        /// <returns>A <see cref="Task"/> containing resulting Mail folder, null if not found.</returns>
        internal async Task<MailFolder> GetMailFolderByParentId(string parentFolderId, string folderName)
        {
            MailFolder selectedFolder = null;
            ICollectionPage<MailFolder> result;
            // Single quotes are doubled for the OData filter literal, so "O'Brien" becomes
            // "O''Brien".
            var escapedFolderName = folderName?.Replace("'", "''");

            // A blank parent id searches the top-level folders instead of a folder's children.
            if (string.IsNullOrWhiteSpace(parentFolderId))
            {
                result = await this.currentUserRequestBuilder.MailFolders.Request()
                .Select("Id,DisplayName")
                .Filter("DisplayName eq '" + escapedFolderName + "'")
                .GetAsync().ConfigureAwait(false);
            }
            else
            {
                result = await this.currentUserRequestBuilder.MailFolders[parentFolderId].ChildFolders.Request()
                .Select("Id,DisplayName")
                .Filter("DisplayName eq '" + escapedFolderName + "'")
                .GetAsync().ConfigureAwait(false);
            }

            // When several folders share the name, the first one returned is used. With none, the
            // result is null.
            if (result.Count > 0)
            {
                selectedFolder = result[0];
            }

            return selectedFolder;
        }

        /// <summary>
        /// Walks one path segment per call. It returns null as soon as a segment is missing;
        /// otherwise it returns the folder of the last segment.
        /// </summary>
        private async Task<MailFolder> FindFolder(string parentId, string[] folderNames, int index)
        {
            // Gets current folder.
            var currentFolder = await this.GetMailFolderByParentId(parentId, folderNames[index]).ConfigureAwait(false);
            // The pre-increment moves to the next segment and also checks whether that segment
            // exists.
            if (currentFolder != null && ++index < folderNames.Length)
            {
                currentFolder = await this.FindFolder(currentFolder.Id, folderNames, index).ConfigureAwait(false);
            }

            return currentFolder;
        }

        /// <summary>
        /// Gets a list of all Message of the source calling GetMessageList(string folderId);
        /// </summary>
        /// <returns>A <see cref="Task"/> containing a list of <see cref="string"/> object.</returns>
        internal async Task<List<string>> GetMessageList()
        {
            // The resolved folder is cached for later runs. If the lookup returned null, it is
            // tried again on the next call.
            if (this.sourceMailFolder == null)
            {
                var sourceFolder = await this.GetMailFolder(this.command.Folder).ConfigureAwait(false);
                this.sourceMailFolder = sourceFolder;
            }

            if (this.sourceMailFolder == null)
            {
                return new List<string>();
            }

            return await this.GetMessageList(this.sourceMailFolder.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a list of all Message in a specific mail folder.
        /// </summary>
        /// <param name="folderId">A <see cref="string"/> containing the mail folder id.</param>
        /// <returns>A <see cref="Task"/> containing a list of <see cref="string"/> object.</returns>
        internal async Task<List<string>> GetMessageList(string folderId)
        {
            var request = this.currentUserRequestBuilder.MailFolders[folderId].Messages.Request().Select("Id");
            return await this.GetAllMessageIds(request).ConfigureAwait(false);
        }

        private async Task<List<string>> GetAllMessageIds(IMailFolderMessagesCollectionRequest request)
        {
            var result = new List<string>();
            // Follows NextPageRequest until the service returns no further page, so every id in
            // the folder is collected, not just the first page.
            while (request != null)
            {
                var currentItems = await request.GetAsync().ConfigureAwait(false);
                result.AddRange(currentItems.Select(m => m.Id));

                request = currentItems.NextPageRequest;
            }

            return result;
        }

        /// <summary>
        /// Gets a message by its graph identifier.
        /// </summary>
        /// <param name="messageId">A <see cref="string"/> containing the graph message identifier.</param>
        /// <returns>A <see cref="Task"/> containing the resulting <see cref="Message"/> object.</returns>
        internal Task<Message> GetEmailMessageById(string messageId)
        {
            // Attachments are expanded in the same call, so the converters can read their content
            // without extra requests.
            return this.currentUserRequestBuilder.Messages[messageId]
                .Request()
                .Select(msg => new
                {
                    msg.Id,
                    msg.ToRecipients,
                    msg.ReplyTo,
                    msg.BccRecipients,
                    msg.CcRecipients,
                    msg.From,
                    msg.Sender,
                    msg.InternetMessageHeaders,
                    msg.Importance,
                    msg.SentDateTime,
                    msg.ReceivedDateTime,
                    msg.HasAttachments,
                    msg.Subject,
                    msg.Body,
                    msg.BodyPreview,
                    msg.UniqueBody,
                    msg.Attachments,
                    msg.InternetMessageId
                })
                .Expand("Attachments")
                .GetAsync();
        }

        /// <summary>
        /// Gets a message by its graph identifier.
        /// </summary>
        /// <param name="messageId">A <see cref="string"/> containing the graph message identifier.</param>
        /// <returns>A <see cref="Task"/> containing the resulting <see cref="Message"/> as a Byte array.</returns>
        internal async Task<byte[]> GetOriginalMessage(string messageId)
        {
            var httpRequestMessage =
                this.currentUserRequestBuilder.Messages[messageId]
                    .Request()
                    .GetHttpRequestMessage();

            // Appending /$value makes the service return the raw message content instead of the
            // JSON resource.
            httpRequestMessage.RequestUri = new Uri(httpRequestMessage.RequestUri.OriginalString + "/$value");
            // Sent through the client's HttpProvider so the request goes through the same provider
            // the Graph client was built with.
            var response = await this.graphServiceClient.HttpProvider.SendAsync(httpRequestMessage).ConfigureAwait(false);
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Moves a mail item to another destination mail folder.
        /// </summary>
        /// <param name="messageId">A <see cref="string"/> containing the graph message identifier.</param>
        /// <returns>A <see cref="Task"/> containing the <see cref="Message"/> object.</returns>
        /// <exception cref="InvalidOperationException">Thrown if command.MoveTargetFolder is null or blank.</exception>
        internal async Task<Message> MoveItemAsync(string messageId)
        {
            // Start processing the request from origin folder moving it to target destination folder
            if (string.IsNullOrWhiteSpace(this.command.MoveTargetFolder))
            {
                throw new InvalidOperationException("Call to MoveItemAsync is invalid because command.MoveTargetFolder is null.");
            }

            // The target folder is resolved once and cached. As with the source folder, a null
            // result is looked up again on the next move.
            if (this.destinationMailFolder == null)
            {
                var destinationFolder = await this.GetMailFolder(this.command.MoveTargetFolder).ConfigureAwait(false);
                this.destinationMailFolder = destinationFolder;
            }

            if (this.destinationMailFolder == null)
            {
                throw new InvalidOperationException("Call to MoveItemAsync is invalid because command.MoveTargetFolder was not found.");
            }

            return await this.currentUserRequestBuilder.Messages[messageId].Move(this.destinationMailFolder.Id).Request(null).PostAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a mail item.
        /// </summary>
        /// <param name="messageId">A <see cref="string"/> containing the graph message identifier.</param>
        /// <returns>A <see cref="Task"/>.</returns>
        internal Task DeleteItemAsync(string messageId)
        {
            return this.currentUserRequestBuilder.Messages[messageId].Request().DeleteAsync();
        }
    }
}
