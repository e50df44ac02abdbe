/*
 * Fills the derived fields of a freshly read delivery item for sending.
 * OnMessageDeliveryItemCreating runs five steps in a fixed order. It first loads workflow and
 * activity names and the sender mode from the workflow definition, then adds the standard headers.
 * It then picks the sender address, which depends on the sender mode from the first step, and
 * builds the action URL. Last it looks up the template. Services, sender settings and site
 * configuration are fixed at construction and shared by every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	internal sealed class MessageDeliveryItemInspector : IMessageDeliveryItemInspector
	{
		public MessageDeliveryItemInspector(
			IServiceProviderEx serviceProvider,
			Sequence.Messaging.IMessageTemplateProvider emailTemplateProvider,
			EmailSenderInfo emailSenderInfo,
			MessageSendingConfiguration messageSendingConfiguration)
		{
			this.serviceProvider = serviceProvider;
			this.emailSenderInfo = emailSenderInfo;
			this.messageSendingConfiguration = messageSendingConfiguration;
			this.emailTemplateProvider = emailTemplateProvider;
		}

		public void OnMessageDeliveryItemCreating(MessageDeliveryItem item)
		{
			CalculateWorkflowDependentProperties(item);
			AddStaticHeaders(item);
			item.FromEmail = CalculateSenderEmail(item);
			item.ActionUrl = CalculateActionUrl(item);
			// A template lookup failure is stored on the item instead of propagating, so the rest
			// of the item is still built.
			try
			{
				item.MessageTemplate = GetMessageTemplate(item);
			}
			catch (Exception ex)
			{
				item.SetMessageTemplateException(ex);
			}
		}

		Sequence.Messaging.MessageTemplateDefinition GetMessageTemplate(MessageDeliveryItem item)
		{
			// Without a template name the template stays null and the provider is not called.
			if (!string.IsNullOrEmpty(item.MessageTemplateName))
			{
				return emailTemplateProvider.GetMessageTemplate(item.MessageTemplateName, item.Language);
			}

			return null;
		}

		void CalculateWorkflowDependentProperties(MessageDeliveryItem item)
		{
			var wfDefinitionService = serviceProvider.GetService<IWorkflowDefinitionService>();

			if (item.WorkflowId.HasValue)
			{
				var workflow = wfDefinitionService.GetWorkflow(item.WorkflowId.Value);

				if (workflow != null)
				{
					// Names and aliases are read while a globalization context created from the
					// item's language is active. The context is disposed when the block ends.
					using (SelleZo.Sequence.Globalization.GlobalizationContext.Create((System.Globalization.CultureInfo)null, SelleZo.Sequence.Globalization.LocalizationContext.Create(item.Language)))
					{
						item.WorkflowName = workflow.Name;
						item.WorkflowAlias = workflow.Alias;
						item.WorkflowSpaceAlias = workflow.Space.Alias;

						if (item.ActivityId.HasValue)
						{
							var activity = workflow.Activities.FirstOrDefault(a => a.Id == item.ActivityId.Value);

							if (activity != null)
							{
								item.ActivityName = activity.Name;
								item.ActivityAlias = activity.Alias;

								var oneClickExtension = activity.Extensions.Find<Activities.IActivityOneClickActionExtension>();
								if (oneClickExtension != null)
								{
									item.ClickAction = oneClickExtension.OneClickAction;
								}

								// Only a message activity carries a sender mode; for an activity of
								// another kind the item's sender mode is left as it is.
								if (activity is Activities.IMessageActivity messageActivity)
								{
									item.SenderMode = messageActivity.Message.SenderMode;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds to any headers parsed from the row. Dictionary.Add throws if one of these keys is
		/// already present.
		/// </summary>
		void AddStaticHeaders(MessageDeliveryItem item)
		{
			if (item.Headers == null)
			{
				item.Headers = new Dictionary<string, object>();
			}

			item.Headers.Add("x-sequence-uri", messageSendingConfiguration.SiteUrl);
			item.Headers.Add("x-sequence-messageinstanceid", item.Id.ToString());
			item.Headers.Add("x-sequence-wsbase-uri", messageSendingConfiguration.OutlookWebService);
			// A missing workflow instance id is sent as "0", and a missing workflow id as the
			// empty Guid text.
			item.Headers.Add("x-sequence-request-workflowinstanceid", (!item.WorkflowInstanceId.HasValue ? "0" : item.WorkflowInstanceId.ToString()));
			item.Headers.Add("x-sequence-workflowid", (item.WorkflowId.HasValue ? item.WorkflowId.ToString() : Guid.Empty.ToString()));
			// A missing due date formats as DateTime.MinValue, that is "0001-01-01 00:00:00".
			item.Headers.Add("x-sequence-duedate", item.DueDate.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
			item.Headers.Add("x-sequence-hasreminder", item.HasReminder.ToString());
			item.Headers.Add("x-sequence-reminddate", item.RemindDate.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		/// <summary>
		/// The fallback address is looked up by workflow id, or by Guid.Empty when there is none.
		/// In system-default mode, the message type for CustomType chooses whose address to use; an
		/// unknown type or mode uses the fallback. In any other mode the address of FromId is used.
		/// </summary>
		string CalculateSenderEmail(MessageDeliveryItem item)
		{
			string senderEmail = null;
			var defaultEmail = emailSenderInfo.PredefinedSenderEmails[item.WorkflowId.GetValueOrDefault()];

			if (item.SenderMode == Sequence.Messaging.MessageSenderMode.SystemDefault)
			{
				var messageType = emailSenderInfo.MessageTypes[item.CustomType];

				if (messageType != null)
				{
					switch (messageType.SenderMode)
					{
						case MessageSystemSenderMode.ActivityInstanceCreator:
							senderEmail = CalculateSenderEmailByUserId(item.ActivityInstanceCreatorId.GetValueOrDefault(), defaultEmail);
							break;

						case MessageSystemSenderMode.WorkflowInstanceCreator:
							senderEmail = CalculateSenderEmailByUserId(item.WorkflowInstanceCreatorId.GetValueOrDefault(), defaultEmail);
							break;

						case MessageSystemSenderMode.MessageSender:
							senderEmail = CalculateSenderEmailByUserId(item.FromId, defaultEmail);
							break;

						case MessageSystemSenderMode.WorkflowInstanceOwner:
							senderEmail = CalculateSenderEmailByUserId(item.WorkflowInstanceOwnedById.GetValueOrDefault(), defaultEmail);
							break;

						default:
							senderEmail = defaultEmail;
							break;
					}
				}
				else
				{
					senderEmail = defaultEmail;
				}
			}
			else
			{
				senderEmail = CalculateSenderEmailByUserId(item.FromId, defaultEmail);
			}

			return senderEmail;
		}

		/// <summary>
		/// Ids of zero or less fall back to the default address. This includes 0 from a null
		/// creator or owner id. An unknown user or a user with an empty email also gets the
		/// default.
		/// </summary>
		string CalculateSenderEmailByUserId(int userId, string defaultEmail)
		{
            string senderEmail = null;

            var obsService = WorkflowRuntime.Engine.GetService<IObsService>();

            if (userId > 0)
			{
				var user = obsService.GetUserByUserId(userId);

                if (user != null)
				{
					senderEmail = user.Email;

					if (string.IsNullOrEmpty(senderEmail))
					{
						senderEmail = defaultEmail;
					}
				}
				else
				{
					senderEmail = defaultEmail;
				}
			}
			else
			{
				senderEmail = defaultEmail;
			}

			return senderEmail;
		}		

		/// <summary>
		/// An email-only, non-reminder item gets the site URL with "_layouts/" removed. A
		/// non-email-only item with a recipient name, or an email-only reminder, gets a page plus a
		/// query string. For example, with no custom link, an activity instance 5 and message 9
		/// give SiteUrl + "Runtime.aspx?activityInstanceId=5&amp;messageInstanceId=9". Every other
		/// case gets the plain site URL.
		/// </summary>
		string CalculateActionUrl(MessageDeliveryItem item)
		{
			string actionUrl = null;
			if (item.MessageDeliveryItemType == MessageDeliveryItemType.EmailOnly
				&& item.CustomType != ReminderMessageType)
			{
				actionUrl = messageSendingConfiguration.SiteUrl.Replace("_layouts/", string.Empty);
			}
			else if ((item.MessageDeliveryItemType != MessageDeliveryItemType.EmailOnly
				&& !string.IsNullOrEmpty(item.ToName))
				|| (item.MessageDeliveryItemType == MessageDeliveryItemType.EmailOnly
				&& item.CustomType == ReminderMessageType))
			{
				// For reminders the activity-instance flag is forced to true, so they get
				// Runtime.aspx unless a custom link is set.
				actionUrl = messageSendingConfiguration.SiteUrl + GetPage(item.MessageType, item.CustomType != ReminderMessageType ? item.ActivityInstanceId.HasValue : true, item.CustomLink);
				// Uses "&" when the page, for example a custom link, already carries a query
				// string.
				actionUrl += (actionUrl.IndexOf("?") < 0 ? "?" : "&");
				if (item.CustomType == SharingMessageType)
				{
					// A null workflow instance id adds nothing after the equals sign.
					actionUrl += "workflowInstanceId=" + item.WorkflowInstanceId;
				}
				else if (item.CustomType == ReminderMessageType)
				{
					var data = serviceProvider.GetService<IMessagingInternalService>().GetTaskReminderInstanceByMessageInstance(item.Id, item.ToId);
					// For reminders the parameter named messageInstanceId carries the related task
					// instance id looked up for this message and recipient.
					actionUrl += "messageInstanceId=" + data.RelatedTaskInstanceId;
				}
				else
				{
					actionUrl += "activityInstanceId=" + item.ActivityInstanceId;
					actionUrl += "&messageInstanceId=" + item.Id;
				}
			}
			else
			{
				actionUrl = messageSendingConfiguration.SiteUrl;
			}
			return actionUrl;
		}

		/// <summary>
		/// A custom link takes precedence over both built-in pages.
		/// </summary>
		string GetPage(Sequence.Messaging.MessageType messageType, bool hasActivityInstance, string customLink)
		{
			if (!string.IsNullOrEmpty(customLink))
			{
				return customLink;
			}
			else if (!hasActivityInstance)
			{
				return "ShowMessage.aspx";
			}
			else
			{
				return "Runtime.aspx";
			}
		}

		/// <summary>
		/// Custom message type ids compared with item.CustomType to choose the reminder and sharing
		/// forms of the action URL.
		/// </summary>
		private static Guid ReminderMessageType = new Guid("78EC444B-DA5E-4A3D-BDBF-179653C03BE4");
		private static Guid SharingMessageType = new Guid("78543254-AB88-410D-C84D-E34A6075DDDF");

		IServiceProviderEx serviceProvider;
		EmailSenderInfo emailSenderInfo;
		MessageSendingConfiguration messageSendingConfiguration;
		private Sequence.Messaging.IMessageTemplateProvider emailTemplateProvider;
	}
}
