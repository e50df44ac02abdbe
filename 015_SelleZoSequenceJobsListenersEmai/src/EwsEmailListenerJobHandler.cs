/*
 * Reads messages from an EWS mailbox folder, converts each one to the job's MailMessage type and
 * sends it for processing, then moves or deletes the original when the message is acknowledged.
 * ExecuteAsync connects and logs in on the shared ews connection, resolves the folder path with
 * the recursive FindFolder, and handles messages one at a time so that a single failure is counted
 * and reported without stopping the run. Each job message's correlation id joins the message id
 * and the EWS item id with "|". OnAcknowledgementMessageAsync splits that id and opens its own
 * connection to act on the item. The shared connection is disconnected after every run and
 * disposed in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Diagnostics;
using SelleZo.Sequence.Jobs.Listeners.Email.Utility;
using Convert = SelleZo.Sequence.Jobs.Listeners.Email.Utility.Convert;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
	/// <summary>
	/// EWS job handler for fetching the messages from EWS email folders.
	/// </summary>
	public sealed class EwsEmailListenerJobHandler : ListenerJobHandler<MailMessage>
	{
		/// <summary>
		/// Connection used only by ExecuteAsync; created once in the constructor, disconnected at
		/// the end of each run and disposed in Dispose.
		/// </summary>
		private Rebex.Net.Ews ews;

		/// <summary>
		/// Cast from the job definition in the constructor, so a definition with another command
		/// type fails at construction.
		/// </summary>
		private EmailListenerCommand command;

		internal EwsEmailListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
			: base(jobDefinition, serviceProvider)
		{
			this.ews = new Rebex.Net.Ews();
			this.command = (EmailListenerCommand)jobDefinition.Command;
		}

		/// <summary>
		/// Server, port and SSL mode all come from the command; the provider is a parameter so the
		/// acknowledgement connection can use the same settings.
		/// </summary>
		private async Task ConnectAsync(Rebex.Net.Ews ewsProvider)
		{
			await ewsProvider.ConnectAsync(this.command.EmailServer, this.command.Port, this.command.SslMode).ConfigureAwait(false);
		}

		/// <summary>
		/// Authentication is Rebex's automatic mode, with the user name and password taken from the
		/// resolved credential.
		/// </summary>
		private async Task LoginAsync(NetworkCredential credential, Rebex.Net.Ews ewsProvider)
		{
			await ewsProvider.LoginAsync(
				credential.UserName,
				credential.Password,
				Rebex.Net.EwsAuthentication.Auto).ConfigureAwait(false);
		}

		private async Task DisconnectAsync(Rebex.Net.Ews ewsProvider)
		{
			await ewsProvider.DisconnectAsync().ConfigureAwait(false);
		}

		protected override async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
		{
			try
			{
				ICredentialProvider credentialProvider = (ICredentialProvider)executionContext.GetService(typeof(ICredentialProvider));
				NetworkCredential credential = credentialProvider.GetCredential(this.command.CredentialName);

				DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for fetching messages.", this.command.EmailServer);

				await this.ConnectAsync(this.ews).ConfigureAwait(false);

				DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for fetching messages.", this.command.EmailServer);

				// Cancellation here, before the message loop, is not caught in this method; it
				// propagates to the caller after the finally block disconnects.
				cancellationToken.ThrowIfCancellationRequested();

				DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} and the folder {1} for fetching messages.", this.command.EmailServer, this.command.Folder);

				await this.LoginAsync(credential, this.ews).ConfigureAwait(false);

				DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} and the folder {1} for fetching messages.", this.command.EmailServer, this.command.Folder);

				cancellationToken.ThrowIfCancellationRequested();

				// Trailing slashes are trimmed first; for example "Inbox/Orders/" becomes
				// ["Inbox", "Orders"], and each name is looked up under the folder found for the
				// name before it, starting at the root.
				string[] folderNames = this.command.Folder.TrimEnd('/').Split('/');
				Rebex.Net.EwsFolderInfo sourceFolder = this.FindFolder(this.ews, (string)Rebex.Net.EwsFolderId.Root, folderNames, 0);

				// A missing folder at any level ends the run with no progress report; the finally
				// block still disconnects.
				if (sourceFolder == null)
				{
					return;
				}

				// Only item ids are listed; each full message is downloaded separately inside the
				// loop.
				Rebex.Net.EwsMessageCollection messageCollection = await this.ews.GetMessageListAsync(sourceFolder.Id, Rebex.Net.EwsItemFields.Id).ConfigureAwait(false);
				
				cancellationToken.ThrowIfCancellationRequested();

				// numberOfMessages is the listed total, numberOfFailedMessages counts both
				// conversion and processing failures, and counter counts messages handed to
				// ProcessMessageAsync.
				int numberOfMessages = messageCollection.Count;
				int numberOfFailedMessages = 0;
				int counter = 0;

				foreach (Rebex.Net.EwsMessageInfo ewsMessage in messageCollection)
				{
					try
					{
						// Inside the per-message try, so a cancellation seen here is caught below
						// and ends the run without an exception.
						cancellationToken.ThrowIfCancellationRequested();

						JobMessage jobMessage = null;
						MailMessage message = null;
						// Stays null when the download fails, so that failure report shows empty
						// quotes instead of an id.
						string messageId = null;

						try
						{
							Rebex.Mail.MailMessage mailMessage = await this.ews.GetMailMessageAsync(ewsMessage.Id).ConfigureAwait(false);

							// Captured before any conversion so that a conversion failure can
							// still be reported with the message id.
							messageId = mailMessage.MessageId.Id;

							DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is fetched from the server {1}.", mailMessage.MessageId, this.command.EmailServer);

							DiagnosticUtility.Trace.TraceInformation("Converting To to MailAddressCollection.");
							MailAddressCollection to = Convert.ConvertToMailAddressCollection(mailMessage.To);
							DiagnosticUtility.Trace.TraceInformation("Converted To to MailAddressCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting ReplyTo to MailAddressCollection.");
							MailAddressCollection replyTo = Convert.ConvertToMailAddressCollection(mailMessage.ReplyTo);
							DiagnosticUtility.Trace.TraceInformation("Converted ReplyTo to MailAddressCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting Bcc to MailAddressCollection.");
							MailAddressCollection bcc = Convert.ConvertToMailAddressCollection(mailMessage.Bcc);
							DiagnosticUtility.Trace.TraceInformation("Converted Bcc to MailAddressCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting CC to MailAddressCollection.");
							MailAddressCollection cc = Convert.ConvertToMailAddressCollection(mailMessage.CC);
							DiagnosticUtility.Trace.TraceInformation("Converted CC to MailAddressCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting From to MailAddressCollection.");
							MailAddressCollection from = Convert.ConvertToMailAddressCollection(mailMessage.From);
							DiagnosticUtility.Trace.TraceInformation("Converted From to MailAddressCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting Sender to MailAddress.");
							// Sender is checked for null here; the other fields are passed
							// straight to the converters.
							MailAddress sender = mailMessage.Sender != null ? Convert.ConvertToMailAddress(mailMessage.Sender) : null;
							DiagnosticUtility.Trace.TraceInformation("Converted Sender to MailAddress.");

							DiagnosticUtility.Trace.TraceInformation("Converting Headers to MailHeaderCollection.");
							MailHeaderCollection mailHeaders = Convert.ConvertToMailHeaderCollection(mailMessage.Headers);
							DiagnosticUtility.Trace.TraceInformation("Converted Headers to MailHeaderCollection.");

							DiagnosticUtility.Trace.TraceInformation("Converting Priority to MailPriority.");
							MailPriority priority = Convert.ConvertToMailPriority(mailMessage.Priority);
							DiagnosticUtility.Trace.TraceInformation("Converted Priority to MailPriority.");

							DiagnosticUtility.Trace.TraceInformation("Converting InReplyTo to StringCollection.");
							StringCollection inReplyTo = Convert.ConvertToStringCollection(mailMessage.InReplyTo);
							DiagnosticUtility.Trace.TraceInformation("Converted InReplyTo to StringCollection.");

							// A missing received date stays null; otherwise its local time is
							// used.
							DateTime? receivedDate = mailMessage.ReceivedDate == null ? default(DateTime?) : mailMessage.ReceivedDate.LocalTime;

							AttachmentCollection attachments = null;
							AttachmentCollection resources = null;

							// Attachments and linked resources are converted only when the command
							// asks for them; otherwise both stay null in the MailMessage.
							if (this.command.IncludeAttachmentsAndLinkedResources)
							{
								DiagnosticUtility.Trace.TraceInformation("Converting Attachments to AttachmentCollection.");
								attachments = Convert.ConvertToAttachmentCollection(mailMessage.Attachments);
								DiagnosticUtility.Trace.TraceInformation("Converted Attachments to AttachmentCollection.");

								DiagnosticUtility.Trace.TraceInformation("Converting Resources to AttachmentCollection.");
								resources = Convert.ConvertToAttachmentCollection(mailMessage.Resources);
								DiagnosticUtility.Trace.TraceInformation("Converted Resources to AttachmentCollection.");
							}

							DiagnosticUtility.Trace.TraceInformation("Creating MailMessage.");
							message = new MailMessage(
								mailMessage.MessageId.Id,
								mailMessage.EnvelopeId,
								to,
								replyTo,
								bcc,
								cc,
								from,
								sender,
								mailMessage.Subject,
								mailMessage.BodyHtml,
								mailMessage.BodyText,
								mailMessage.Date.LocalTime,
								mailHeaders,
								priority,
								receivedDate,
								inReplyTo,
								attachments,
								resources);
							DiagnosticUtility.Trace.TraceInformation("Created MailMessage.");

							jobMessage = new JobMessage(message);
							// For example, message id "a@b" and item id "X1" give "a@b|X1"; the
							// acknowledgement handler uses the text after the first "|" as the EWS
							// item id.
							jobMessage.CorrelationId = message.MessageId + "|" + (string)ewsMessage.Id;
						}
						catch (Exception ex)
						{
							// A download or conversion failure is counted and reported, but
							// jobMessage stays null, so the message is skipped and not added to
							// counter.
							numberOfFailedMessages++;

							string message1 = string.Format("Failed to send the message \"{0}\" for processing.", messageId);
							executionContext.Status.Report(new JobProgressStatus(message1));

							DiagnosticUtility.Trace.TraceException(message1, ex);
						}

						if (jobMessage != null)
						{
							DiagnosticUtility.Trace.TraceInformation("Sending the message \"{0}\" for processing.", message.MessageId);

							try
							{
								await this.ProcessMessageAsync(jobMessage, executionContext, cancellationToken).ConfigureAwait(false);
								// A cancellation raised here or inside processing is caught by the
								// catch below and counted as a failure; the check at the top of
								// the next iteration then ends the run.
								cancellationToken.ThrowIfCancellationRequested();
							}
							catch (Exception ex)
							{
								numberOfFailedMessages++;

								string message1 = string.Format("Failed to process the message \"{0}\".", message.MessageId);
								executionContext.Status.Report(new JobProgressStatus(message1));

								DiagnosticUtility.Trace.TraceException(message1, ex);
							}

							// Incremented whether processing succeeded or failed, so counter
							// counts hand-offs, not successes.
							counter++;
						}

						// For example, counter 3, total 5 and one failure give "3 of 5 messages
						// were sent for processing. 1 was not processed."
						executionContext.Status.Report(new JobProgressStatus(string.Format("{0} of {1} messages were sent for processing. {2} {3} not processed.", counter, numberOfMessages, numberOfFailedMessages, numberOfFailedMessages == 1 ? "was" : "were")));

						jobMessage = null;
						message = null;
						messageId = null;
					}
					catch (OperationCanceledException)
					{
						// Cancellation ends the run quietly, leaving the remaining messages on the
						// server for a later run; the finally block still disconnects.
						return;
					}
					catch (Exception ex)
					{
						// Any other error escaping the per-message handling is traced and
						// rethrown, which ends the run.
						DiagnosticUtility.Trace.TraceException(ex.Message, ex);
						throw ex;
					}
				}
			}
			finally
			{
				// Disconnect errors are traced and swallowed so that they do not replace the
				// exception or the result of the run.
				if (this.ews.IsConnected)
				{
					try
					{
						DiagnosticUtility.Trace.TraceInformation("Disconnecting from the server {0} after ending fetching messages.", this.command.EmailServer);
						this.ews.Disconnect();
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
		/// Opens a separate connection for each acknowledgement, then either moves the acknowledged
		/// item to the target folder or deletes it. Every failure, cancellation included, is traced
		/// and not rethrown.
		/// </summary>
		protected override async Task OnAcknowledgementMessageAsync(JobMessage message, CancellationToken cancellationToken)
		{
			Rebex.Net.Ews ewsAcknowledge = new Rebex.Net.Ews();
			SemaphoreSlim semaphore = new SemaphoreSlim(1, 5);

			try
			{
				cancellationToken.ThrowIfCancellationRequested();

				// Index 0 is the message id, used only in traces; index 1 is the EWS item id used
				// for the move or delete.
				string[] correlationId = message.CorrelationId.Split('|');
				string uniqueId = correlationId[1];

				DiagnosticUtility.Trace.TraceInformation("Acknowledge was received for the message \"{0}\".", correlationId[0]);

				// Resolved from the service provider the handler was constructed with, not from a
				// per-run execution context.
				ICredentialProvider credentialProvider = (ICredentialProvider)this.ServiceProvider.GetService(typeof(ICredentialProvider));
				NetworkCredential credential = credentialProvider.GetCredential(this.command.CredentialName);

				semaphore.Wait();

				DiagnosticUtility.Trace.TraceInformation("Connecting to the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]);

				await this.ConnectAsync(ewsAcknowledge).ConfigureAwait(false);

				DiagnosticUtility.Trace.TraceInformation("Connected to the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]);

				cancellationToken.ThrowIfCancellationRequested();

				DiagnosticUtility.Trace.TraceInformation("Logging into the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]);

				await this.LoginAsync(credential, ewsAcknowledge).ConfigureAwait(false);

				DiagnosticUtility.Trace.TraceInformation("Logged into the server {0} for processing acknowledge for the message {1}.", this.command.EmailServer, correlationId[0]);

				cancellationToken.ThrowIfCancellationRequested();

				// Only MoveToFolder moves the item; every other action value deletes it.
				if (this.command.Action == EmailMessageInfo.MoveToFolder)
				{
					try
					{
						// The target path is split on backslashes, unlike the source path. For
						// example, "Archive\Done\" becomes ["Archive", "Done"].
						string[] folderNames = this.command.MoveTargetFolder.TrimEnd('\\').Split('\\');
						// The lookup goes through the acknowledgement connection, so it does not
						// depend on the main connection.
						Rebex.Net.EwsFolderInfo folder = this.FindFolder(ewsAcknowledge, (string)Rebex.Net.EwsFolderId.Root, folderNames, 0);

						DiagnosticUtility.Trace.TraceInformation("Copying the message \"{0}\" to \"{1}\".", correlationId[0], this.command.MoveTargetFolder);

						// When the target path is not found, folder is null and this line throws;
						// the catch below traces the error and the item stays in the source
						// folder.
						await ewsAcknowledge.MoveItemAsync((Rebex.Net.EwsItemId)uniqueId, folder.Id).ConfigureAwait(false);

						DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is copied to \"{1}\".", correlationId[0], this.command.MoveTargetFolder);
					}
					catch (Exception ex)
					{
						DiagnosticUtility.Trace.TraceException(ex.Message, ex);
					}
				}
				else
				{
					DiagnosticUtility.Trace.TraceInformation("Marking the message \"{0}\" to be deleted.", correlationId[0]);

					// The item is addressed by the EWS id taken from the correlation id, not by
					// the message id.
					await ewsAcknowledge.DeleteItemAsync((Rebex.Net.EwsItemId)uniqueId).ConfigureAwait(false);

					DiagnosticUtility.Trace.TraceInformation("The message \"{0}\" is marked to be deleted.", correlationId[0]);
				}
			}
			catch (Exception ex)
			{
				DiagnosticUtility.Trace.TraceException(ex.Message, ex);
			}
			finally
			{
				// The per-call connection is always disposed, after a disconnect that happens only
				// if it is still connected.
				if (ewsAcknowledge.IsConnected)
				{
					try
					{
						DiagnosticUtility.Trace.TraceInformation("Disconnecting acknowledge connection.");

						ewsAcknowledge.Disconnect();

						DiagnosticUtility.Trace.TraceInformation("Acknowledge connection is disconnected.");
					}
					catch (Exception ex)
					{
						DiagnosticUtility.Trace.TraceException(ex.Message, ex);
					}
				}

				semaphore.Release();
				ewsAcknowledge.Dispose();
			}
		}

		/// <summary>
		/// Looks up folderNames[index] under parentId. When that folder is found and more names
		/// remain, it recurses with the found folder's id as the new parent and the next index. It
		/// returns the folder for the last name, or null as soon as any level is missing. For
		/// example, ["Inbox", "Orders"] finds Inbox under the root, then Orders under Inbox. The
		/// lookup is synchronous on whichever connection is passed in.
		/// </summary>
		private Rebex.Net.EwsFolderInfo FindFolder(Rebex.Net.Ews ewsProvider, string parentId, string[] folderNames, int index)
		{
			Rebex.Net.EwsFolderInfo folder = ewsProvider.FindFolder((Rebex.Net.EwsFolderId)parentId, folderNames[index]);
			
			if (folder != null)
			{
				index++;
				
				if (index < folderNames.Length)
				{
					return this.FindFolder(ewsProvider, (string)folder.Id, folderNames, index);
				}
				else
				{
					return folder;
				}
			}

			return null;
		}

		/// <summary>
		/// Base cleanup runs first. The shared connection is disposed only on an explicit dispose,
		/// not from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				if (this.ews != null)
				{
					this.ews.Dispose();
				}
			}
		}
	}
}
