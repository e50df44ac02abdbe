/*
 * Lists every message in the configured mailbox folder through one GraphApiWrapper, converts each
 * into a MailMessage wrapped in a JobMessage, and passes it to the base listener for processing;
 * when an acknowledgement returns, the same mailbox item is moved or deleted. The constructor
 * resolves a token-based credential by name and builds the wrapper, which caches the source and
 * move-target folders after its first lookup. The CorrelationId joins the internet message id and
 * the Graph id with '|', and the acknowledgement handler splits it again to address the item. A
 * failure on a single message is counted and reported as progress while the loop continues.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Diagnostics;
using SelleZo.Sequence.Jobs.Listeners.Email.GraphApi.Utility;

namespace SelleZo.Sequence.Jobs.Listeners.Email.GraphApi
{
    using SelleZo.Sequence.Security;

    /// <summary>
    /// Implements the listener service job handler using Graph API.
    /// </summary>
    sealed class GraphApiEmailListenerJobHandler : ListenerJobHandler<MailMessage>
    {
        /// <summary>
        /// Read once from the job definition; it selects the mailbox, the folders, the attachment
        /// and content options, and the acknowledgement action.
        /// </summary>
        private readonly EmailListenerCommand command;
        /// <summary>
        /// Keeps the Graph client and the cached source and destination folders for the life of the
        /// handler.
        /// </summary>
        private GraphApiWrapper graphApiWrapper;

        internal GraphApiEmailListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
            : base(jobDefinition, serviceProvider)
        {
            // A direct cast, so a job whose Command is another type fails here with an
            // InvalidCastException.
            this.command = (EmailListenerCommand)jobDefinition.Command;

            // The as-cast yields null for a credential that does not implement
            // ITokenBasedCredential, which the check below turns into an ArgumentException.
            var tokenBasedCredentials = CredentialProvider.Instance.GetCredential(this.command.CredentialName, this.ServiceProvider) as ITokenBasedCredential;

            //// Check if the credential is valid.
            //// Will throw an ArgumentException if this is not the case.
            if (tokenBasedCredentials == null)
            {
                throw new ArgumentException(string.Format(
                    Rs.ExArgumentException,
                    "Credentials",
                    "ITokenBasedCredential"));
            }

            // The wrapper throws ArgumentNullException if the command or the credential is null.
            this.graphApiWrapper = new GraphApiWrapper(tokenBasedCredentials, this.command);
            DiagnosticUtility.Trace.TraceInformation(Rs.InfoCreatedGraphClient);
        }

        /// <summary>
        /// Executes the asynchronous job synchronization.
        /// </summary>
        /// <param name="executionContext">The <see cref="JobExecutionContext"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
        protected override async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            try
            {
                // All pages of ids are collected before any message is fetched, so the loop works
                // on a fixed snapshot; an unresolved source folder yields an empty list and the
                // loop does nothing.
                var messageIdList = await this.graphApiWrapper.GetMessageList().ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation(Rs.InfoFetchedMessageIds);

                // This check sits outside the per-message catches, so cancellation here reaches
                // the outer catch and is traced and rethrown.
                cancellationToken.ThrowIfCancellationRequested();

                // The total stays fixed for every progress report, even as messages fail.
                var numberOfMessages = messageIdList.Count;
                var numberOfFailedMessages = 0;
                // Counts messages handed to processing, including those whose processing then
                // threw.
                var counter = 0;

                // Traverse all email messages
                foreach (var messageId in messageIdList)
                {
                    try
                    {
                        // Cancellation seen here falls to the OperationCanceledException catch
                        // below, which ends the run by returning instead of throwing.
                        cancellationToken.ThrowIfCancellationRequested();

                        JobMessage jobMessage = null;
                        MailMessage message = null;

                        // Declared outside the inner try so the failure report can name the Graph
                        // id; it is still null when the fetch itself failed.
                        string webMessageId = null;

                        // Any exception while fetching or converting, including cancellation
                        // raised inside the Graph calls, is counted as a failed message and the
                        // loop moves on.
                        try
                        {
                            // Get a message from Source
                            var item = await this.graphApiWrapper.GetEmailMessageById(messageId).ConfigureAwait(false);

                            webMessageId = item.Id;
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoFetchedMessage, item.Id);

                            // Adds recipient list (To) to the email message
                            var to = GraphApiConverter.ConvertToMailAddressCollection(item.ToRecipients);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoToRecipientsToMailAddressCollection);

                            // Adds recipient list (Reply To) to the email message
                            var replyTo = GraphApiConverter.ConvertToMailAddressCollection(item.ReplyTo);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoReplyToToMailAddressCollection);

                            // Adds recipient list (Bcc) to the email message
                            var bcc = GraphApiConverter.ConvertToMailAddressCollection(item.BccRecipients);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoBccRecipientsToMailAddressCollection);

                            // Sets carbon copy (Cc) to the email message
                            var cc = GraphApiConverter.ConvertToMailAddressCollection(item.CcRecipients);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoCcRecipientsToMailAddressCollection);

                            // Sets information about the message's creator
                            var from = GraphApiConverter.ConvertToMailAddressCollection(item.From);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoFromToMailAddressCollection);

                            // Sender is converted only when Graph returned one, otherwise the
                            // MailMessage gets null.
                            var sender = item.Sender != null ? GraphApiConverter.ConvertToMailAddress(item.Sender) : null;
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoSenderToMailAddressCollection);

                            // Sets message's headers
                            var headers = GraphApiConverter.GetMessageHeaders(item);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoInternetMessageHeadersToMailHeaderCollection);

                            // Gets message's priority
                            var priority = GraphApiConverter.ConvertToMailPriority(item.Importance);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoImportanceToPriority);

                            // Gets message's in-reply-to identifiers
                            var inReplyTo = GraphApiConverter.GetInReplyTo(item);
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoGetInReplyTo);

                            // Sets message's sent date
                            var date = item.SentDateTime?.LocalDateTime;

                            // Sets message's received date
                            var receivedDate = item.ReceivedDateTime?.LocalDateTime;

                            // These stay null unless the matching command option is set, and are
                            // passed to the MailMessage as null.
                            AttachmentCollection attachments = null;
                            AttachmentCollection resources = null;
                            Attachment msg = null;

                            // Adds attachments
                            if (this.command.IncludeAttachmentsAndLinkedResources)
                            {
                                // Adds message attachments
                                attachments = GraphApiConverter.ConvertToAttachmentCollection(item.Attachments);
                                DiagnosticUtility.Trace.TraceInformation(Rs.InfoAttachmentsToAttachmentCollection);

                                // Adds message inLine attachments
                                resources = GraphApiConverter.ConvertInlineAttachmentsToAttachmentCollection(item.Attachments);
                                DiagnosticUtility.Trace.TraceInformation(Rs.InfoInLineAttachmentsToAttachmentCollection);
                            }

                            // Costs a second request: the wrapper appends "/$value" to the message
                            // URL and returns the raw response bytes, which become a message
                            // attachment.
                            if (this.command.IncludeMailContent)
                            {
                                var data = await this.graphApiWrapper.GetOriginalMessage(item.Id).ConfigureAwait(false);
                                msg = GraphApiConverter.ConvertToMsgAttachment(item, data);
                                DiagnosticUtility.Trace.TraceInformation(Rs.InfoMessageToAttachment);
                            }

                            // Sets message's body
                            var htmlBody = string.Empty;
                            // Only one body field gets content, chosen by the Graph body type; the
                            // other remains an empty string.
                            var plainTextBody = string.Empty;

                            if (item.Body.ContentType == Microsoft.Graph.BodyType.Html)
                            {
                                htmlBody = item.Body.Content;
                            }
                            else
                            {
                                plainTextBody = item.Body.Content;
                            }

                            // The envelope address is always passed as an empty string.
                            message = new MailMessage(
                                messageId: item.InternetMessageId,
                                envelopeAddress: string.Empty,
                                to: to,
                                replyTo: replyTo,
                                bcc: bcc,
                                cc: cc,
                                from: from,
                                sender: sender,
                                subject: item.Subject,
                                body: htmlBody,
                                plainTextBody: plainTextBody,
                                date: date,
                                headers: headers,
                                priority: priority,
                                receivedDate: receivedDate,
                                inReplyTo: inReplyTo,
                                attachments: attachments,
                                resources: resources,
                                msg: msg);

                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoMailMessageCreated);

                            // Create the JobMessage
                            jobMessage = new JobMessage(message)
                            {
                                CorrelationId = message.MessageId + "|" + item.Id
                            };

                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoJobMessageCreated, jobMessage.CorrelationId);
                            attachments = null;
                            resources = null;
                        }
                        catch (Exception ex)
                        {
                            // Shares one counter with processing failures, so the reported figure
                            // covers both kinds.
                            numberOfFailedMessages++;
                            var progressMessage = string.Format(Rs.ExFailedToSend, webMessageId);

                            executionContext.Status.Report(new JobProgressStatus(progressMessage));
                            DiagnosticUtility.Trace.TraceException(progressMessage, ex);
                        }

                        // Null means fetching or conversion failed, so nothing is handed to the
                        // base processing.
                        if (jobMessage != null)
                        {
                            DiagnosticUtility.Trace.TraceInformation(Rs.InfoSendMessage, message.MessageId);

                            // Process message
                            try
                            {
                                // Exceptions from processing, and cancellation detected just after
                                // it, are caught below as a processing failure; the run then stops
                                // at the next iteration's cancellation check.
                                await base.ProcessMessageAsync(jobMessage, executionContext, cancellationToken).ConfigureAwait(false);
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            catch (Exception ex)
                            {
                                numberOfFailedMessages++;
                                var progressMessage = string.Format(Rs.ExFailedToProcess, message.MessageId);

                                executionContext.Status.Report(new JobProgressStatus(progressMessage));
                                DiagnosticUtility.Trace.TraceException(progressMessage, ex);
                            }

                            // Incremented whether or not processing succeeded.
                            counter++;
                        }

                        // Reported after every message; for example 2 failures among 10 listed ids
                        // format the message with 2 and 10.
                        var sentMessagesStatus = string.Format(Rs.InfoSentMessages, numberOfFailedMessages, numberOfMessages);
                        executionContext.Status.Report(new JobProgressStatus(sentMessagesStatus));

                        jobMessage = null;
                        message = null;
                        webMessageId = null;
                    }
                    catch (OperationCanceledException)
                    {
                        // Job was cancelled, return
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception aborts the whole run; the outer catch traces it a
                        // second time before rethrowing.
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by errors outside the per-message loop, such as the listing failing, and
                // by rethrows from inside it.
                DiagnosticUtility.Trace.TraceException(string.Format(Rs.ExUnExcepted, nameof(GraphApiEmailListenerJobHandler), nameof(this.ExecuteAsync)), ex);
                throw;
            }
        }

        /// <summary>
        /// Called when an acknowledge message is received.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/>.</param>
        /// <returns>A <see cref="Task"/></returns>
        protected override async Task OnAcknowledgementMessageAsync(JobMessage message, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Index 0 is used only in trace messages, index 1 addresses the mailbox item; a
                // CorrelationId without '|' throws IndexOutOfRangeException, which the outer catch
                // traces and rethrows.
                var ids = message.CorrelationId.Split('|');
                var id = ids[1];

                DiagnosticUtility.Trace.TraceInformation(Rs.InfoAckReceived, ids[0]);

                // Any action other than MoveMessage deletes the item.
                if (this.command.Action == EmailMessageInfo.MoveMessage)
                {
                    // Moves the email message to another mail folder
                    try
                    {
                        // Throws InvalidOperationException when the move target is blank or cannot
                        // be resolved; a resolved target folder is cached for later
                        // acknowledgements.
                        await this.graphApiWrapper.MoveItemAsync(id).ConfigureAwait(false);
                        DiagnosticUtility.Trace.TraceInformation(Rs.InfoMessageCopied, ids[0], this.command.MoveTargetFolder);
                    }
                    catch (Exception ex)
                    {
                        // Traced here and again by the outer catch before the exception leaves the
                        // handler.
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                        throw;
                    }
                }
                else
                {
                    // Deletes the email message
                    await this.graphApiWrapper.DeleteItemAsync(id).ConfigureAwait(false);
                    DiagnosticUtility.Trace.TraceInformation(Rs.InfoMessageDeleted, ids[0]);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation, is traced and rethrown to the caller.
                DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                throw;
            }
        }
    }
}
