/*
 * Fetches every message in a POP3 mailbox, converts each Rebex message into the model MailMessage,
 * and hands it to the listener base class for processing. A later acknowledgement deletes that
 * message from the server. ExecuteAsync uses the long-lived pop connection to connect, log in and
 * list the messages. It then downloads each message, converts it through the Convert extension
 * methods, wraps it in a JobMessage and calls ProcessMessageAsync. The correlation id built for
 * each message is parsed again by OnAcknowledgementMessageAsync, which opens its own connection,
 * finds the message by unique id and marks it for deletion. Server, port, SSL mode and credential
 * name all come from the command read in the constructor.
 */
using Rebex.Mail;

using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using SelleZo.Sequence.Jobs.Diagnostics;
using Model = SelleZo.Sequence.Jobs.Listeners.Email; // the model classes are in the contracts namespace
using Convert = SelleZo.Sequence.Jobs.Listeners.Email.Utility.Convert;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    /// <summary>
    /// Represents an instance of a POP3 listener.
    /// </summary>
    public sealed class Pop3EmailListenerJobHandler : ListenerJobHandler<Model.MailMessage>
    {
        #region [ Fields ]

        /// <summary>
        /// Connection used by ExecuteAsync; it is created in the constructor and disposed in
        /// Dispose, while acknowledgements open a separate client.
        /// </summary>
        Rebex.Net.Pop3 pop;
        /// <summary>
        /// The cast makes construction throw InvalidCastException when the job definition carries a
        /// command of another type.
        /// </summary>
        EmailListenerCommand command;
        
        #endregion

        #region [ Constructor ]
        
        /// <summary>
        /// Initializes a new instance of <see cref="Pop3EmailListenerJobHandler"/>.
        /// </summary>
        /// <param name="jobDefinition">The <see cref="JobDefinition"/> that defines the job details.</param>
        /// <param name="serviceProvider">An implementation of <see cref="IServiceProvider"/> that provides services for the current job.</param>
        internal Pop3EmailListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
            : base(jobDefinition, serviceProvider)
        {
            pop = new Rebex.Net.Pop3();
            command = (EmailListenerCommand)jobDefinition.Command;
        }
       
        #endregion

        #region [ Helper Methods ]

        /// <summary>
        /// The client is a parameter so the same connect and login steps serve both the run
        /// connection and the acknowledgement connection; server, port and SSL mode come from the
        /// command.
        /// </summary>
        async Task<string> ConnectAsync(Rebex.Net.Pop3 popProvider)
        {
            return await popProvider.ConnectAsync(command.EmailServer, command.Port, command.SslMode).ConfigureAwait(false);
        }

        async Task LoginAsync(NetworkCredential credential, Rebex.Net.Pop3 popProvider)
        {
            await popProvider.LoginAsync(credential.UserName, credential.Password).ConfigureAwait(false);
        }

        async Task<string> DisconnectAsync(Rebex.Net.Pop3 popProvider)
        {
            return await popProvider.DisconnectAsync().ConfigureAwait(false);
        }

        #endregion

        #region [ ExecuteAsync ]

        /// <summary>
        /// Executes the <see cref="Pop3EmailListenerJobHandler"/> instance.
        /// </summary>
        /// <param name="executionContext">An object that provides all the details related to the <see cref="Pop3EmailListenerJobHandler"/> instance.</param>
        /// <param name="cancellationToken">A cancellation token propagating notification that operations should be canceled.</param>
        /// <returns>A task that represents an asynchronous execute operation.</returns>
        /// <exception cref="OperationCanceledException">Raised when the operation is cancelled.</exception> 
        /// <exception cref="Exception">Raised when an exception has been thrown.</exception>
        protected override async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            // The try/finally disconnects the run connection whether the loop ends normally, by
            // cancellation or by a rethrown error.
            try
            {
                // The credential is resolved on every run from the execution context's services,
                // using the credential name in the command.
                ICredentialProvider credentialProvider = (ICredentialProvider)executionContext.GetService(typeof(ICredentialProvider));
                NetworkCredential credential = credentialProvider.GetCredential(command.CredentialName);

                DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for fetching messages.", command.EmailServer);
                await ConnectAsync(pop).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for fetching messages.", command.EmailServer);
                // Cancellation is checked after each network round trip, so a cancelled run stops
                // before the next one and still reaches the finally block.
                cancellationToken.ThrowIfCancellationRequested();

                DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} for fetching messages.", command.EmailServer);
                await LoginAsync(credential, pop).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} for fetching messages.", command.EmailServer);
                cancellationToken.ThrowIfCancellationRequested();

                // The listing gives each message's sequence number and unique id without
                // downloading message bodies.
                Rebex.Net.Pop3MessageCollection messages = await pop.GetMessageListAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // numberOfFailedMessages counts both conversion failures and processing failures;
                // counter counts messages handed to ProcessMessageAsync, whether or not processing
                // succeeded.
                int numberOfMessages = messages.Count;
                int numberOfFailedMessages = 0;
                int counter = 0;

                foreach (Rebex.Net.Pop3MessageInfo pop3Message in messages)
                {
                    // Errors in fetching, converting or processing are caught by the inner
                    // handlers and the loop moves on. This outer handler sees cancellation checks
                    // and anything else: cancellation ends the run quietly, and any other
                    // exception is logged and rethrown, which stops the loop.
                    try
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        SelleZo.Sequence.Jobs.JobMessage jobMessage = null;
                        Model.MailMessage message = null;
                        string messageId = null;

                        cancellationToken.ThrowIfCancellationRequested();
                        Rebex.Mail.MailMessage originalMessage;

                        Model.MailAddressCollection to;
                        Model.MailAddressCollection replyTo;
                        Model.MailAddressCollection bcc;
                        Model.MailAddressCollection cc;
                        Model.MailAddressCollection from;
                        Model.MailAddress sender;
                        Model.MailHeaderCollection headers;
                        Model.MailPriority priority;
                        StringCollection inReplyTo;
                        DateTime? receivedDate;
                        Model.AttachmentCollection attachments = null;
                        Model.AttachmentCollection resources = null;

                        // Any failure while downloading or converting leaves jobMessage null, so
                        // the message is counted as failed and skipped. If the download itself
                        // failed, messageId is still null and the status text shows empty quotes.
                        try
                        {
                            // The message is downloaded by the sequence number from this session's
                            // listing.
                            originalMessage = await pop.GetMailMessageAsync(pop3Message.SequenceNumber).ConfigureAwait(false);
                            messageId = originalMessage.MessageId.Id;

                            DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is fetched from the server {1}.", originalMessage.MessageId, command.EmailServer);
                            
                            DiagnosticUtility.Trace.TraceInformation("Converting To to MailAddressCollection.");
                            to = Convert.ConvertToMailAddressCollection(originalMessage.To);
                            DiagnosticUtility.Trace.TraceInformation("Converted To to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting ReplyTo to MailAddressCollection.");
                            replyTo = Convert.ConvertToMailAddressCollection(originalMessage.ReplyTo);
                            DiagnosticUtility.Trace.TraceInformation("Converted ReplyTo to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Bcc to MailAddressCollection.");
                            bcc = Convert.ConvertToMailAddressCollection(originalMessage.Bcc);
                            DiagnosticUtility.Trace.TraceInformation("Converted Bcc to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting CC to MailAddressCollection.");
                            cc = Convert.ConvertToMailAddressCollection(originalMessage.CC);
                            DiagnosticUtility.Trace.TraceInformation("Converted CC to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting From to MailAddressCollection.");
                            from = Convert.ConvertToMailAddressCollection(originalMessage.From);
                            DiagnosticUtility.Trace.TraceInformation("Converted From to MailAddressCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Sender to MailAddress.");
                            // Sender is optional; a missing sender stays null in the model rather
                            // than going through the converter.
                            sender = originalMessage.Sender != null ? Convert.ConvertToMailAddress(originalMessage.Sender) : null;
                            DiagnosticUtility.Trace.TraceInformation("Converted Sender to MailAddress.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Headers to MailHeaderCollection.");
                            headers = Convert.ConvertToMailHeaderCollection(originalMessage.Headers);
                            DiagnosticUtility.Trace.TraceInformation("Converted Headers to MailHeaderCollection.");

                            DiagnosticUtility.Trace.TraceInformation("Converting Priority to MailPriority.");
                            priority = Convert.ConvertToMailPriority(originalMessage.Priority);
                            DiagnosticUtility.Trace.TraceInformation("Converted Priority to MailPriority.");

                            DiagnosticUtility.Trace.TraceInformation("Converting InReplyTo to StringCollection.");
                            inReplyTo = Convert.ConvertToStringCollection(originalMessage.InReplyTo);
                            DiagnosticUtility.Trace.TraceInformation("Converted InReplyTo to StringCollection.");

                            // The null-conditional keeps a missing received date as null; a
                            // present one is converted to local time.
                            receivedDate = originalMessage.ReceivedDate?.LocalTime;

                            // When the command flag is off, attachments and resources stay null in
                            // the model message instead of being empty collections.
                            if (command.IncludeAttachmentsAndLinkedResources)
                            {
                                DiagnosticUtility.Trace.TraceInformation("Converting Attachments to AttachmentCollection.");
                                attachments = Convert.ConvertToAttachmentCollection(originalMessage.Attachments);
                                DiagnosticUtility.Trace.TraceInformation("Converted Attachments to AttachmentCollection.");

                                DiagnosticUtility.Trace.TraceInformation("Converting Resources to AttachmentCollection.");
                                resources = Convert.ConvertToAttachmentCollection(originalMessage.Resources);
                                DiagnosticUtility.Trace.TraceInformation("Converted Resources to AttachmentCollection.");
                            }

                            DiagnosticUtility.Trace.TraceInformation("Creating MailMessage.");
                            message = new Model.MailMessage(
                                originalMessage.MessageId.Id,
                                originalMessage.EnvelopeId,
                                to,
                                replyTo,
                                bcc,
                                cc,
                                from,
                                sender,
                                originalMessage.Subject,
                                originalMessage.BodyHtml,
                                originalMessage.BodyText,
                                originalMessage.Date.LocalTime,
                                headers,
                                priority,
                                receivedDate,
                                inReplyTo,
                                attachments,
                                resources);
                            DiagnosticUtility.Trace.TraceInformation("Created MailMessage.");

                            jobMessage = new SelleZo.Sequence.Jobs.JobMessage(message);
                            // The correlation id has the form "<message id>|<sequence
                            // number>|<unique id>", for example "abc@host|3|UID7". Acknowledgement
                            // uses part 0 for logging and part 2 to find the message again,
                            // because POP3 sequence numbers are only valid within one session.
                            jobMessage.CorrelationId = message.MessageId + "|" + pop3Message.SequenceNumber + "|" + pop3Message.UniqueId;
                        }
                        catch (Exception ex)
                        {
                            numberOfFailedMessages++;

                            string status = string.Format("Failed to send the message \"{0}\" for processing.", messageId);
                            executionContext.Status.Report(new JobProgressStatus(status));
                            DiagnosticUtility.Trace.TraceException(status, ex);
                        }

                        // Only messages that were fully converted are sent for processing.
                        if (jobMessage != null)
                        {
                            DiagnosticUtility.Trace.TraceInformation("Sending the message \"{0}\" for processing.", message.MessageId);
                            try
                            {
                                // An OperationCanceledException from processing or from the check
                                // after it is caught by the catch below as a processing failure.
                                // The run then stops at the cancellation check at the start of the
                                // next iteration.
                                await ProcessMessageAsync(jobMessage, executionContext, cancellationToken).ConfigureAwait(false);
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            catch (Exception ex)
                            {
                                numberOfFailedMessages++;

                                string status = string.Format("Failed to process the message \"{0}\".", messageId);
                                executionContext.Status.Report(new JobProgressStatus(status));
                                DiagnosticUtility.Trace.TraceException(status, ex);
                            }

                            // The counter goes up even when processing failed. For example, with 5
                            // messages where one fails conversion and one fails processing, the
                            // report reads "4 of 5 messages were sent for processing. 2 were not
                            // processed."
                            counter++;
                        }

                        // Progress is reported after every message, including skipped ones, so the
                        // counts stay current during long runs.
                        executionContext.Status.Report(new JobProgressStatus(string.Format(
                            "{0} of {1} messages were sent for processing. {2} {3} not processed.",
                            counter, 
                            numberOfMessages,
                            numberOfFailedMessages,
                            numberOfFailedMessages == 1 ? "was" : "were")));

                        jobMessage = null;
                        message = null;
                        messageId = null;
                    }
                    catch (OperationCanceledException)
                    {
                        // Returning instead of rethrowing ends the run without an error; the
                        // finally block still disconnects.
                        return;
                    }
                    catch(Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                        throw ex;
                    }
                }
            }
            finally
            {
                // The IsConnected guard skips disconnecting when the connect step failed.
                // Disconnect errors are logged and swallowed so they do not replace an exception
                // already leaving the try block.
                if (pop.IsConnected)
                {
                    try
                    {
                        DiagnosticUtility.Trace.TraceInformation("Disconnecting from the server {0} after ending fetching messages.", command.EmailServer); 
                        pop.Disconnect();
                        DiagnosticUtility.Trace.TraceInformation("Disconnected from the server {0} after ending fetching messages.", command.EmailServer); 
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                    }
                }
            }
        }

        #endregion

        #region [ OnAcknowledgementMessageAsync ]

        /// <summary>
        /// Implements logic responsible for the acknowledgment message asynchronous operation.
        /// </summary>
        /// <param name="message">The message associated with the acknowledgement.</param>
        /// <param name="cancellationToken">A cancellation token propagating notification that operations should be canceled.</param>
        /// <returns>A task that represents an asynchronous operation.</returns>
        protected override async Task OnAcknowledgementMessageAsync(SelleZo.Sequence.Jobs.JobMessage message, CancellationToken cancellationToken)
        {
            // Each acknowledgement uses its own client, so it does not depend on the state of the
            // run connection; the finally block disposes it.
            Rebex.Net.Pop3 popAcknowledge = new Rebex.Net.Pop3();

            SemaphoreSlim semaphore = new SemaphoreSlim(1, 5);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A correlation id with fewer than three parts makes the indexing throw; the catch
                // below logs that error.
                string[] correlationId = message.CorrelationId.Split(new char[] { '|' });

                string messageId = correlationId[0];
                string uniqueId = correlationId[2];

                DiagnosticUtility.Trace.TraceInformation("Acknowledge was received for the message \"{0}\".", messageId);

                ICredentialProvider credentialProvider = (ICredentialProvider)ServiceProvider.GetService(typeof(ICredentialProvider));
                NetworkCredential credential = credentialProvider.GetCredential(command.CredentialName);

                semaphore.Wait();

                DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for processing acknowledge for the message {1}.", command.EmailServer, messageId);
                await ConnectAsync(popAcknowledge).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for processing acknowledge for the message {1}.", command.EmailServer, messageId);
                cancellationToken.ThrowIfCancellationRequested();

                DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} for processing acknowledge for the message {1}.", command.EmailServer, messageId);
                await LoginAsync(credential, popAcknowledge).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} for processing acknowledge for the message {1}.", command.EmailServer, messageId);
                cancellationToken.ThrowIfCancellationRequested();

                DiagnosticUtility.Trace.TraceInformation("Getting the sequence number of the message \"{0}\".", messageId);
                // The unique id is mapped to a sequence number in this new session, because the
                // number stored in the correlation id belonged to the listing session.
                int? sequenceNumber = await popAcknowledge.GetMessageSequenceNumberAsync(uniqueId);
                DiagnosticUtility.Trace.TraceInformation("The sequence number of the message \"{0}\" was received.", messageId);

                DiagnosticUtility.Trace.TraceInformation("Marking the message \"{0}\"({1}) to be deleted.", messageId, sequenceNumber);
                // A null sequence number makes .Value throw InvalidOperationException, which the
                // catch logs; in that case nothing is marked for deletion.
                await popAcknowledge.DeleteAsync(sequenceNumber.Value).ConfigureAwait(false);
                DiagnosticUtility.Trace.TraceInformation("The message \"{0}\"({1}) is marked to be deleted.", messageId, sequenceNumber);
            }
            catch(Exception ex)
            {
                DiagnosticUtility.Trace.TraceException(ex.Message, ex);
            }
            finally
            {
                // POP3 carries out deletions only when the session ends with a proper quit, so
                // Disconnect is the step that actually removes the marked message.
                if (popAcknowledge.IsConnected)
                {
                    try
                    {
                        DiagnosticUtility.Trace.TraceInformation("Disconnecting acknowledge connection. All the messages that were marked to be deleted are about to be deleted now");

                        popAcknowledge.Disconnect();

                        DiagnosticUtility.Trace.TraceInformation("Acknowledge connection is disconnected and the messages that were marked to be deleted are actually deleted now.");
                    }
                    catch (Exception ex)
                    {
                        DiagnosticUtility.Trace.TraceException(ex.Message, ex);
                    }
                }

                semaphore.Release();
                // The client is disposed after disconnecting, even when connecting failed.
                popAcknowledge.Dispose();
            }
        }

        #endregion

        #region [ Dispose ]

        /// <summary>
        /// Releases the unmanaged resources and optionally releases the managed resources used by the <see cref="Pop3EmailListenerJobHandler"/>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The run connection is disposed only on the disposing path; the finalizer path leaves
            // the managed client alone.
            base.Dispose(disposing);

            if (disposing)
            {
                if (pop != null)
                {
                    pop.Dispose();
                }
            }
        }

        #endregion
    }
}
