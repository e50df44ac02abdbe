/*
 * Checks an email account by opening a fresh Rebex IMAP or POP3 connection per call, connecting
 * with the given host, port and SSL mode, then logging in with a credential looked up by name
 * through the stored service provider. Validate reports whether connect and login both succeed for
 * either protocol, while FolderExists and GetFolders query folders only over IMAP. Each connection
 * is disposed by its using block when the call ends. Failures never reach the caller: Validate
 * logs them, and the folder methods return false or an empty collection.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Net;
using Rebex.Net;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
	internal sealed class EmailAccountManagementService : IEmailAccountManagementService
	{
		/// <summary>
		/// Kept only for login, where it is passed to CredentialDefinition.GetCredential to resolve
		/// the named credential.
		/// </summary>
		private IServiceProvider provider;

		internal EmailAccountManagementService(IServiceProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// The explicit interface members forward unchanged to the private implementations below.
		/// </summary>
		bool IEmailAccountManagementService.Validate(EmailProtocol protocol, string serverHost, int port, string credentialName, SslMode sslMode)
		{
			return Validate(protocol, serverHost, port, credentialName, sslMode);
		}
		bool IEmailAccountManagementService.FolderExists(EmailProtocol protocol, string serverHost, int port, string credentialName, SslMode sslMode, string folderName)
		{
			return FolderExists(protocol, serverHost, port, credentialName, sslMode, folderName);
		}
		StringCollection IEmailAccountManagementService.GetFolders(EmailProtocol protocol, string serverHost, int port, string credentialName, SslMode sslMode)
		{
			return GetFolders(protocol, serverHost, port, credentialName, sslMode);
		}


		private bool Validate(EmailProtocol protocol, string emailServer, int port, string credentialName, SslMode sslMode)
		{
			// Stays false for an unrecognised protocol or when any step throws; it becomes true
			// only after Login returns without error.
			bool result = false;
			try
			{
				switch (protocol)
				{
					case EmailProtocol.Imap:
						using (Imap imap = new Imap())
						{
							Connect(imap, emailServer, port, sslMode);
							Login(imap, credentialName);
							result = true;
						}
						break;
					case EmailProtocol.Pop3:
						using (Pop3 pop = new Pop3())
						{
							Connect(pop, emailServer, port, sslMode);
							Login(pop, credentialName);
							result = true;
						}
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				// Connection and login failures are logged rather than rethrown, so callers see
				// only false.
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
			}
			return result;
		}
		private bool FolderExists(EmailProtocol protocol, string emailServer, int port, string credentialName, SslMode sslMode, string folderName)
		{
			bool exists = false;
			try
			{
				// Any protocol other than IMAP yields false without opening a connection.
				if (protocol == EmailProtocol.Imap)
				{
					using (Imap imap = new Imap())
					{
						Connect(imap, emailServer, port, sslMode);
						Login(imap, credentialName);
						exists = imap.FolderExists(folderName);
					}
				}
			}
			catch
			{
			}
			return exists;
		}
		private StringCollection GetFolders(EmailProtocol protocol, string emailServer, int port, string credentialName, SslMode sslMode)
		{
			// Returned empty for non-IMAP protocols or on early failure; if enumeration throws
			// midway, the names added so far are still returned.
			StringCollection folders = new StringCollection();
			try
			{
				if (protocol == EmailProtocol.Imap)
				{
					using (Imap imap = new Imap())
					{
						Connect(imap, emailServer, port, sslMode);
						Login(imap, credentialName);
						foreach (ImapFolder folder in imap.GetFolderList(string.Empty, ImapFolderListMode.All, true))
						{
							folders.Add(folder.Name);
						}
					}
				}
			}
			catch
			{
			}
			return folders;
		}


		private void Connect(Imap imap, string serverHost, int port, SslMode sslMode)
		{
			imap.Connect(serverHost, port, sslMode);
		}
		private void Login(Imap imap, string credentialName)
		{
			// The credential is resolved again on every login; its user name and password are sent
			// with automatic authentication selection.
			NetworkCredential credential = CredentialDefinition.GetCredential(provider, credentialName).ToNetworkCredential();
			imap.Login(credential.UserName, credential.Password, ImapAuthentication.Auto);
		}


		private void Connect(Pop3 pop, string serverHost, int port, SslMode sslMode)
		{
			pop.Connect(serverHost, port, sslMode);
		}
		private void Login(Pop3 pop, string credentialName)
		{
			// Same credential lookup as the IMAP login, using POP3 automatic authentication.
			NetworkCredential credential = CredentialDefinition.GetCredential(provider, credentialName).ToNetworkCredential();
			pop.Login(credential.UserName, credential.Password, Pop3Authentication.Auto);
		}
	}
}
