/*
 * Base for message delivery data access, which turns database rows into MessageDeliveryItem
 * objects for sending. Initialize builds the DataProvider that subclasses use through Provider.
 * BuildInspector, reached only through the builder interface, may attach an inspector. A subclass
 * query then passes each row of its reader to CreateMessageDeliveryItem. That method maps the
 * columns, loads attachments with a second command, resolves the time zone, and finally lets the
 * inspector fill the derived fields. Initialize must run before any query, and BuildInspector must
 * run before items are created if they need those derived fields.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	public abstract class MessageDeliveryDataProvider : Providers.IMessageDeliveryDataProvider, IMessageDeliveryDataProviderInspectorBuilder
	{
		DataProvider provider;
		/// <summary>
		/// Stays null until BuildInspector is called; CreateMessageDeliveryItem then skips the
		/// inspection step.
		/// </summary>
		IMessageDeliveryItemInspector inspector;

		protected DataProvider Provider
		{
			get { return this.provider; }
		}

		public void Initialize(NameValueCollection config)
		{
			this.provider = DataProviderFactory.Create(config);
		}

		public abstract MessageDeliveryItemCollection GetNotDeliveredMessages(Int32 numOfServices, Int32 modValue, Int32 pageSize = 0);
        public abstract MessageDelegateItemCollection GetDelegateEmails(Int64 messageInstanceId);
		public abstract void UpdateSendStatus(Int64 messageInstanceId, SendStatus status, Int32 sendRetries);
		public abstract void UpdateSendStatusByActivityInstance(Int64 activityInstanceId, SendStatus status, Int32 sendRetries);
		public abstract string GetMessageTemplate(string name, CultureInfo culture);

		/// <summary>
		/// An explicit interface member, so it is reachable only through
		/// IMessageDeliveryDataProviderInspectorBuilder. Each call replaces any earlier inspector.
		/// The template provider is not guarded, so a null one is accepted here.
		/// </summary>
		void IMessageDeliveryDataProviderInspectorBuilder.BuildInspector(IServiceProviderEx serviceProvider, Sequence.Messaging.IMessageTemplateProvider emailTemplateProvider, EmailSenderInfo emailSenderInfo, MessageSendingConfiguration messageSendingConfiguration)
		{
			Guard.ArgumentNotNull("serviceProvider", serviceProvider);
			Guard.ArgumentNotNull("emailSenderInfo", emailSenderInfo);
			Guard.ArgumentNotNull("messageSendingConfiguration", messageSendingConfiguration);

			this.inspector = new MessageDeliveryItemInspector(serviceProvider, emailTemplateProvider, emailSenderInfo, messageSendingConfiguration);
		}

		/// <summary>
		/// Expects the reader to be positioned on a row holding every column named below. A missing
		/// or mistyped column fails here rather than producing a half-filled item.
		/// </summary>
		protected MessageDeliveryItem CreateMessageDeliveryItem(IDataReader dr)
		{
			MessageDeliveryItem item = new MessageDeliveryItem();
			item.Id = dr.Get<Int64>("fldId");
            item.ActivityInstanceId = dr.GetNullable<Int64>("fldIActId");
            item.WorkflowInstanceId = dr.GetNullable<Int64>("fldIWfId");
			item.FromName = dr.Get<string>("fldFromName");
			item.FromId = dr.Get<Int32>("fldFromId");
			item.ToName = dr.Get<string>("fldToName");
			item.ToId = dr.Get<Int32>("fldToId");
            item.Email = dr.Get<string>("fldEmail");
			item.Subject = dr.Get<string>("fldSubject");
			item.Body = dr.Get<string>("fldMessage");
            item.Hyperlink = dr.Get<string>("fldHyperlink");
			item.MessageMode = dr.Get<MessageMode>("fldMessageMode");
			item.MessageType = dr.Get<MessageType>("fldMessageType");
			item.Importance = dr.Get<MessageImportance>("fldImportanceId");
			item.SendStatus = dr.Get<SendStatus>("fldSendStatus");
			item.SendRetries = dr.Get<int>("fldSendRetries");
            item.WorkflowId = dr.GetNullable<Guid>("fldTWfGuid");
			item.DueDate = dr.GetNullable<DateTime>("fldDueDate");
			item.HasReminder = dr.Get<bool>("fldHasReminder");
			// The reminder time is the due date minus fldRemindBefore seconds. For example, a due
			// date of 10:00 with 3600 gives 09:00.
			item.RemindDate = item.DueDate.GetValueOrDefault().AddSeconds(-dr.Get<int>("fldRemindBefore"));
			// Passing false ignores user overrides of the culture settings. A name the system does
			// not know throws CultureNotFoundException.
			item.Language = new CultureInfo(dr.Get<string>("fldLanguage"), false);
			item.ActivityId = dr.GetNullable<Guid>("fldTActGuid");
			item.Format = dr.Get<MessageFormat>("fldFormat");
			item.CustomType = dr.Get<Guid>("fldCustomType");
			item.CustomLink = dr.Get<string>("fldCustomLink");
			item.WorkflowInstanceOwnedById = dr.GetNullable<Int32>("fldWorkflowInstanceOwnedById");
			item.WorkflowInstanceCreatorId = dr.GetNullable<Int32>("fldWorkflowInstanceCreatorId");
			item.ActivityInstanceCreatorId = dr.GetNullable<Int32>("fldActivityInstanceCreatorId");
			item.MessageTemplateName = dr.Get<string>("fldMessageTemplateName");
			item.MessageDeliveryItemType = dr.Get<MessageDeliveryItemType>("fldMessageDeliveryItemType");
			var attachmentGroupId = dr.Get<Guid>("fldAttachmentGroupId");
			var headers = dr.Get<string>("fldHeaders");
			// Headers are kept only when the column holds text. Otherwise item.Headers stays
			// unset, and the inspector creates the dictionary later.
			if (!String.IsNullOrEmpty(headers))
			{
				// Every descendant named header that has key and value children becomes one entry,
				// using the first key and the first value. For example,
				// <h><header><key>a</key><value>b</value></header></h> yields {"a": "b"}. Elements
				// without both children are dropped, and a repeated key makes ToDictionary throw.
				item.Headers = XElement.Parse(headers).Descendants().Where(t => t.Name == "header" && t.Elements("key").FirstOrDefault() != null && t.Elements("value").FirstOrDefault() != null).ToDictionary<XElement, string, object>(t => t.Elements("key").First().Value, t => t.Elements("value").First().Value);
			}
			Thread.Sleep(1000);
			// Attachments are read only when the flag is set. In that case the list is always
			// created, even if the procedure returns no rows.
			if (dr.Get<bool>("fldHasAttachments"))
			{
				item.Attachments = new List<MessageAttachmentDeliveryItem>();

				DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_GetMessageAttachmentInstances");
				
				// The timeout comes from the database configuration, not from the provider's
				// default.
				cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

				cmd.AddInParameter("@attachmentGroupId", DbType.Guid, attachmentGroupId);
				using (IDataReader attachmentReader = Provider.ExecuteReader(cmd))
				{
					while (attachmentReader.Read())
					{
						var attachmentItem = new MessageAttachmentDeliveryItem
						{
							Id = attachmentReader.Get<Guid>("fldId"),
							ContentLength = attachmentReader.Get<int>("fldContentLength"),
							ContentType = attachmentReader.Get<string>("fldContentType"),
							FileName = attachmentReader.Get<string>("fldFileName"),
							Content = attachmentReader.Get<byte[]>("fldContent")
						};

						item.Attachments.Add(attachmentItem);
					}
				}
			}
			string tId = dr.Get<string>("fldTimeZoneId");
			// An empty or null id falls back to the local time zone. An id the system does not
			// know makes FindSystemTimeZoneById throw.
			item.TimeZone = string.IsNullOrEmpty(tId) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(tId);
			// This runs last, so the inspector sees every column-derived field, including Headers,
			// Language and TimeZone.
			if (inspector != null)
			{
				inspector.OnMessageDeliveryItemCreating(item);
			}
			return item;
		}
	}
}
