/*
 * Polls an IMAP mailbox folder, hands each message to the listener pipeline, and later removes the
 * messages that are acknowledged. ExecuteAsync connects the long-lived imap field and logs in with
 * the folder opened read-only. It then lists the messages, downloads each one, converts its Rebex
 * fields into the program's own MailMessage, wraps it in a JobMessage and passes it to
 * ProcessMessageAsync. The correlation id built there joins message id, sequence number and unique
 * id with '|'. OnAcknowledgementMessageAsync splits that id to find the message again over a fresh
 * writable connection, where it optionally copies the message, marks it deleted and purges. Both
 * paths share the command taken from the job definition and the credential looked up by its name.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Diagnostics;
using Convert = SelleZo.Sequence.Jobs.Listeners.Email.Utility.Convert;
using Rebex.Mail;
using Rebex.Net;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// Listener job handler whose payload type is MailMessage; each mail fetched from the server
    /// becomes one JobMessage carrying a converted MailMessage.
    /// </summary>
    public sealed class ImapEmailListenerJobHandler : ListenerJobHandler<MailMessage>
    {
        /// <summary>
        /// Connection used only by ExecuteAsync. It is created once in the constructor,
        /// disconnected at the end of each run, reused if ExecuteAsync runs again, and disposed in
        /// Dispose.
        /// </summary>
        private Imap imap;
        /// <summary>
        /// Settings cast from the job definition's command; the cast throws InvalidCastException at
        /// construction if the definition carries a different command type.
        /// </summary>
        private EmailListenerCommand command;

        /// <summary>
        /// Builds the fetch connection and reads the command up front, so a wrong command type
        /// fails before any run starts.
        /// </summary>
        internal ImapEmailListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
            : base(jobDefinition, serviceProvider)
        {
            this.imap = new Imap();
            this.command = (EmailListenerCommand)jobDefinition.Command;
        }

        /// <summary>
        /// Takes the connection as a parameter so that the fetch connection and each
        /// acknowledgement connection use the same server, port and SSL mode; the string returned
        /// by Rebex is ignored by both callers.
        /// </summary>
        private async Task<string> ConnectAsync(Imap imapProvider)
        {
            return await imapProvider.ConnectAsync(this.command.EmailServer, this.command.Port, this.command.SslMode).ConfigureAwait(false);
        }

        /// <summary>
        /// Authenticates with the mechanism Rebex picks, then selects the configured folder;
        /// readOnly is passed true when fetching and false when acknowledging, where messages are
        /// copied and deleted.
        /// </summary>
        private async Task LoginAsync(NetworkCredential credential, Imap imapProvider, bool readOnly)
        {
            await imapProvider.LoginAsync(credential.UserName, credential.Password, ImapAuthentication.Auto).ConfigureAwait(false);

            // When Folder is null, empty or whitespace, no folder is selected here.
            if (!string.IsNullOrWhiteSpace(this.command.Folder))
            {
                await imapProvider.SelectFolderAsync(this.command.Folder, readOnly).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Closes the session on the given connection and returns the string produced by the Rebex
        /// call.
        /// </summary>
        private async Task<string> DisconnectAsync(Imap imapProvider)
        {
            return await imapProvider.DisconnectAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs one fetch pass. Failures while connecting, logging in or listing propagate to the
        /// caller. A failure on a single message is counted and reported, and the loop moves on to
        /// the next message. Cancellation inside the loop ends the pass without an error, while
        /// cancellation before the loop throws. The finally block disconnects in every case.
        /// </summary>
        protected override async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            try
            {
                // The credential is looked up on each run rather than at construction.
                var credentialProvider = (ICredentialProvider)executionContext.GetService(typeof(ICredentialProvider));
                var credential = credentialProvider.GetCredential(this.command.CredentialName);

                DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for fetching messages.", this.command.EmailServer);
                await this.ConnectAsync(this.imap).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for fetching messages.", this.command.EmailServer);
                // These checks sit outside the loop's try blocks, so a cancellation here throws
                // out of ExecuteAsync after the finally block disconnects.
                cancellationToken.ThrowIfCancellationRequested();

                DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} and the folder {1} for fetching messages.", this.command.EmailServer, this.command.Folder);
                // true opens the folder read-only for fetching; messages are removed only later,
                // through acknowledgements on a separate connection.
                await this.LoginAsync(credential, this.imap, true).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} and the folder {1} for fetching messages.", this.command.EmailServer, this.command.Folder);
                cancellationToken.ThrowIfCancellationRequested();

                // Lists every message in the selected folder with the Fast field set only; each
                // full message is downloaded one at a time below by its unique id.
                var messages = await this.imap.GetMessageListAsync(ImapMessageSet.All, ImapListFields.Fast).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // numberOfMessages is the total shown in progress, counter counts messages handed
                // to ProcessMessageAsync whether or not processing succeeded, and
                // numberOfFailedMessages counts both download or conversion failures and
                // processing failures.
                var numberOfMessages = messages.Count;
                var numberOfFailedMessages = 0;
                var counter = 0;

                foreach (ImapMessageInfo imapMessage in messages)
                {
                    try
                    {
                        // Checked before each download; a throw here lands in the
                        // OperationCanceledException catch below, which ends the pass quietly.
                        cancellationToken.ThrowIfCancellationRequested();

                        JobMessage jobMessage = null;
                        MailMessage message = null;
                        string messageId = null;

                        // Download and conversion; any exception here leaves jobMessage null, so
                        // this message is skipped while the loop continues.
                        try
                        {
                            var mailMessage =
                                await this.imap.GetMailMessageAsync(imapMessage.UniqueId).ConfigureAwait(false);

                            // Captured first so the failure report below can name the message when
                            // a later conversion throws; if the download itself throws it stays
                            // null.
                            messageId = mailMessage.MessageId.Id;
                            DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is fetched from the server {1}.", mailMessage.MessageId, this.command.EmailServer);

                            DiagnosticUtility.Trace.TraceInformation("Converting To to MailAddressCollection.");
                            // Each Rebex address list is converted into the program's own
                            // collection type by the Convert utility aliased in the usings.
                            var To = Convert.ConvertToMailAddressCollection(mailMessage.To);
                            DiagnosticUtility.Trace.TraceInformation("Converted To to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting ReplyTo to MailAddressCollection.");
                            var ReplyTo = Convert.ConvertToMailAddressCollection(mailMessage.ReplyTo);
                            DiagnosticUtility.Trace.TraceInformation("Converted ReplyTo to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Bcc to MailAddressCollection.");
                            var Bcc = Convert.ConvertToMailAddressCollection(mailMessage.Bcc);
                            DiagnosticUtility.Trace.TraceInformation("Converted Bcc to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting CC to MailAddressCollection.");
                            var CC = Convert.ConvertToMailAddressCollection(mailMessage.CC);
                            DiagnosticUtility.Trace.TraceInformation("Converted CC to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting From to MailAddressCollection.");
                            var From = Convert.ConvertToMailAddressCollection(mailMessage.From);
                            DiagnosticUtility.Trace.TraceInformation("Converted From to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Sender to MailAddress.");
                            // Sender can be absent, so it is converted only when present and
                            // otherwise passed on as null.
                            var Sender = mailMessage.Sender != null ? Convert.ConvertToMailAddress(mailMessage.Sender) : null;
                            DiagnosticUtility.Trace.TraceInformation("Converted Sender to MailAddress.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Headers to MailHeaderCollection.");
                            var Headers = Convert.ConvertToMailHeaderCollection(mailMessage.Headers);
                            DiagnosticUtility.Trace.TraceInformation("Converted Headers to MailHeaderCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Priority to MailPriority.");
                            var Priority = Convert.ConvertToMailPriority(mailMessage.Priority);
                            DiagnosticUtility.Trace.TraceInformation("Converted Priority to MailPriority.");

                            DiagnosticUtility.Trace.TraceInformation("Converting InReplyTo to StringCollection.");
                            var InReplyTo = Convert.ConvertToStringCollection(mailMessage.InReplyTo);
                            DiagnosticUtility.Trace.TraceInformation("Converted InReplyTo to StringCollection.");

                            // A missing ReceivedDate stays null; when present it is converted to
                            // local time, as Date is in the constructor call below.
                            var ReceivedDate = mailMessage.ReceivedDate != null ? new DateTime?(mailMessage.ReceivedDate.LocalTime) : null;
                            AttachmentCollection Attachments = null;
                            AttachmentCollection Resources = null;

                            // Attachments and linked resources are converted only when the command
                            // asks for them; otherwise both stay null in the new message.
                            if (this.command.IncludeAttachmentsAndLinkedResources)
                            {
                                DiagnosticUtility.Trace.TraceInformation("Converting Attachments to AttachmentCollection.");
                                Attachments = Convert.ConvertToAttachmentCollection(mailMessage.Attachments);
                                DiagnosticUtility.Trace.TraceInformation("Converted Attachments to AttachmentCollection.");

                                DiagnosticUtility.Trace.TraceInformation("Converting Resources to AttachmentCollection.");
                                Resources = Convert.ConvertToAttachmentCollection(mailMessage.Resources);
                                DiagnosticUtility.Trace.TraceInformation("Converted Resources to AttachmentCollection.");
                            }

                            DiagnosticUtility.Trace.TraceInformation("Creating MailMessage.");
                            message = new MailMessage(mailMessage.MessageId.Id, mailMessage.EnvelopeId, To, ReplyTo, Bcc, CC, From, Sender,
                                mailMessage.Subject, mailMessage.BodyHtml, mailMessage.BodyText, mailMessage.Date.LocalTime, Headers, Priority,
                                ReceivedDate, InReplyTo, Attachments, Resources);
                            DiagnosticUtility.Trace.TraceInformation("Created MailMessage.");

                            jobMessage = new JobMessage(message);
                            // Layout is messageId|sequenceNumber|uniqueId. For message id m1,
                            // sequence 7 and unique id u1 it is m1|7|u1; the acknowledgement
                            // splits on '|', logs m1 and addresses the message by u1.
                            jobMessage.CorrelationId = message.MessageId + "|" + imapMessage.SequenceNumber + "|" + imapMessage.UniqueId;
                        }
                        catch (Exception ex)
                        {
                            // The failure is counted and reported as progress, then swallowed so
                            // the remaining messages are still fetched.
                            numberOfFailedMessages++;
                            var messageDescription = string.Format("Failed to send the message \"{0}\" for processing.", messageId);
                            executionContext.Status.Report(
                                   new JobProgressStatus(messageDescription));
                            DiagnosticUtility.Trace.TraceException(messageDescription, ex);
                        }

                        // Only a successfully built message is passed on and counted in counter.
                        if (jobMessage != null)
                        {
                            DiagnosticUtility.Trace.TraceInformation("Sending the message \"{0}\" for processing.", message.MessageId);
                            try
                            {
                                // Any failure from processing is counted and reported rather than
                                // ending the loop. That includes a cancellation thrown here or on
                                // the next line, after which the check at the top of the next
                                // message stops the loop.
                                await this.ProcessMessageAsync(jobMessage, executionContext, cancellationToken).ConfigureAwait(false);
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            catch (Exception ex)
                            {
                                numberOfFailedMessages++;
                                var messageDescription = string.Format("Failed to process the message \"{0}\".", message.MessageId);
                                  executionContext.Status.Report(
                                      new JobProgressStatus(messageDescription));
                                DiagnosticUtility.Trace.TraceException(messageDescription, ex);
                            }
                            counter++;
                        }

                        // Reported after every message. Example: with 3 messages where the first
                        // fails to convert, the second fails in processing and the third succeeds,
                        // the last report reads "2 of 3 messages were sent for processing. 2 were
                        // not processed."
                        executionContext.Status.Report(
                            new JobProgressStatus(
                                string.Format("{0} of {1} messages were sent for processing. {2} {3} not processed.", counter, numberOfMessages, numberOfFailedMessages, numberOfFailedMessages == 1 ? "was" : "were")));

                        jobMessage = null;
                        message = null;
                        messageId = null;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation returns normally, so the run ends without an error and the
                        // finally block still disconnects.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception from the loop body is traced and rethrown, ending
                        // the pass.
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                        throw ex;
                    }
                }
            }
            finally
            {
                // Runs after success, error or cancellation; a disconnect failure is only traced,
                // so it does not replace the exception that ended the run.
                if (this.imap.IsConnected)
                {
                    try
                    {
                        DiagnosticUtility.Trace.TraceInformation("Disconnecting from the server {0} after ending fetching messages.", this.command.EmailServer);
                        this.imap.Disconnect();
                        DiagnosticUtility.Trace.TraceInformation("Disconnected from the server {0} after ending fetching messages.", this.command.EmailServer);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Handles an acknowledgement for a message produced by ExecuteAsync, using its own
        /// writable connection so it does not depend on the fetch connection's state. Every
        /// exception, including cancellation, is traced and swallowed, so the caller never sees a
        /// failure from here.
        /// </summary>
        protected async override Task OnAcknowledgementMessageAsync(JobMessage message, CancellationToken cancellationToken)
        {
            // A new connection for each acknowledgement, disposed in the finally block.
            var imapAcknowledge = new Imap();
            // Created per call with an initial count of one, so the Wait below returns without
            // blocking.
            var semaphore = new System.Threading.SemaphoreSlim(1, 5);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A null correlation id, or one with fewer than three parts, throws here; the
                // exception is only traced and no message is touched.
                var correlationId = message.CorrelationId.Split('|');
                var uniqueId = correlationId[2];

                DiagnosticUtility.Trace.TraceInformation("Acknowledge was received for the message \"{0}\".", correlationId[0]); 

                var credentialProvider = (ICredentialProvider)this.ServiceProvider.GetService(typeof(ICredentialProvider));
                var credential = credentialProvider.GetCredential(this.command.CredentialName);

                semaphore.Wait();

                DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]); 
                await this.ConnectAsync(imapAcknowledge).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]); 
                cancellationToken.ThrowIfCancellationRequested();

                DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]); 
                // false opens the folder writable, so the copy and delete below are allowed.
                await this.LoginAsync(credential, imapAcknowledge, false).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]); 
                cancellationToken.ThrowIfCancellationRequested();

                // For the Move action the message is copied to MoveTargetFolder first; for any
                // other action it is only deleted.
                if (this.command.Action == EmailMessageInfo.Move)
                {
                    try
                    {
                        DiagnosticUtility.Trace.TraceInformation("Copying the message \"{0}\" to \"{1}\".", correlationId[0], this.command.MoveTargetFolder);
                        // Only a copy is made here; the original is removed by the delete below.
                        // If the copy fails, the error is traced and the original is left in
                        // place, not marked for deletion.
                        await imapAcknowledge.CopyMessageAsync(uniqueId, this.command.MoveTargetFolder).ConfigureAwait(false);
                        DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is copied to \"{1}\".", correlationId[0], this.command.MoveTargetFolder);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                        // Returning skips the delete; the finally block still purges and
                        // disconnects.
                        return;
                    }
                }

                DiagnosticUtility.Trace.TraceInformation("Marking the message \"{0}\" to be deleted.", correlationId[0]);
                // This only sets the deleted flag; the message leaves the folder at the Purge in
                // the finally block.
                await imapAcknowledge.DeleteMessageAsync(uniqueId).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is marked to be deleted.", correlationId[0]);
    }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.TraceException(ex.Message, ex);
            }
            finally
            {
                // Purge runs whenever the connection is still open, even after an earlier error,
                // so any message already marked is removed; purge and disconnect failures are only
                // traced.
                if (imapAcknowledge.IsConnected)
                {
                    try
                    {
                        DiagnosticUtility.Trace.TraceInformation("Messages that were marked to be deleted are about to be deleted now.");
                        imapAcknowledge.Purge();
                        DiagnosticUtility.Trace.TraceInformation("Messages that were marked to be deleted are actually deleted now.");
                        DiagnosticUtility.Trace.TraceInformation("Disconnecting acknowledge connection.");
                        imapAcknowledge.Disconnect();
                        DiagnosticUtility.Trace.TraceInformation("Acknowledge connection is disconnected.");
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                    }
                }
                semaphore.Release();
                // The connection is disposed whether or not connecting succeeded.
                imapAcknowledge.Dispose();
            }
        }

        /// <summary>
        /// Disposes the fetch connection after the base cleanup; acknowledgement connections are
        /// disposed within each call and are not held here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && this.imap != null)
            {
                this.imap.Dispose();
            }
        }
    }
}
