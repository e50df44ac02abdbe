/*
 * Sends queued e-mail messages in batches. SendEmails fetches undelivered items from the
 * message-delivery provider and builds each body in one of two ways: by invoking the item's
 * message template, or by building an XML document of the message and running a per-culture XSLT
 * over it. The body goes out through one SmtpClient shared by the batch, and copies are sent to
 * any delegatees. The item's send status is then written back with a retry limit. On the XSLT
 * path, the XmlDocument and compiled transform made for the main recipient are handed on and
 * edited in place for each delegatee's copy.
 */
namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Mail;
	using System.Net.Mime;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;
	using System.Web.Caching;
	using System.Xml;
	using System.Xml.Xsl;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Extensions;
	using SelleZo.Sequence.Html.Transformations;
	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Runtime.Security;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.WindowsServices.BRS.Messaging;
	using SelleZo.Sequence.WindowsServices.BRS.Providers;
	using SelleZo.Sequence.Web.Security;

	public partial class EmailSender : IEmailSender
    {
		/// <summary>
		/// CalculateActionUrl compares an item's CustomType against these two identifiers to pick
		/// its reminder and sharing branches.
		/// </summary>
		private static readonly Guid ReminderMessageType = new Guid("78EC444B-DA5E-4A3D-BDBF-179653C03BE4");
		private static readonly Guid SharingMessageType = new Guid("78543254-AB88-410D-C84D-E34A6075DDDF");

		/// <summary>
		/// Processes one page of undelivered messages. numOfServices, modValue and the configured
		/// page size are passed straight to the provider query. bAbort is read by reference before
		/// each item, so the caller can stop the batch between items. An item that has started is
		/// always finished and has its status written.
		/// </summary>
		public void SendEmails(IWorkflowEngine engine, int numOfServices, int modValue, EmailSenderInfo emailSenderInfo, MessageSendingConfiguration messageSendingConfiguration, ref bool bAbort)
        {
			// These are declared outside the loop and reused for every item. On the XSLT path,
			// bodyToSend receives the HTML-content URL split from the item's hyperlink, not a
			// body.
			string bodyToSend = null;
			string body = null;
			SendStatus sendStatus = SendStatus.NotSent;
			int pageSize = messageSendingConfiguration.PageSize;

			try
            {
                var workflowDefinitionService = engine.GetServiceWithCheck<IWorkflowDefinitionService>();
                var provider = engine.GetDataProviderWithCheck<IMessageDeliveryDataProvider>();
                var workflowRuntimeService = engine.GetService<IWorkflowExecutionService>();
                var messageTemplateProvider = new MessageTemplateProvider(engine);

                // Providers that support it get an inspector built from the engine, template
                // provider and sender settings before the query runs.
                if (provider is IMessageDeliveryDataProviderInspectorBuilder builder)
                {
                    builder.BuildInspector(engine, messageTemplateProvider, emailSenderInfo, messageSendingConfiguration);
                }

                MessageDeliveryItemCollection messageDeliveryItems = provider.GetNotDeliveredMessages(numOfServices, modValue, pageSize);
				
                // One SMTP client serves every item in the page and is disposed when the loop
                // ends.
                using (var client = GetSmtpClient(engine, messageSendingConfiguration))
                {
                    foreach (var item in messageDeliveryItems)
                    {
                        if (bAbort)
                        {
                            break;
                        }

                        try
                        {
                            try
                            {
                                // Stay null on the template path; the delegatee step needs them
                                // only when the item has no template, which is the case where the
                                // XSLT path fills them.
                                XslCompiledTransform xsl = null;
                                XmlDocument doc = null;

                                if (item.MessageTemplate == null)
                                {
                                    body = CreateMessageBodyFromXslt(engine, item, emailSenderInfo, 
                                                messageSendingConfiguration, out doc , out xsl , out bodyToSend);
                                }
                                else
                                {
                                    body = CreateBodyFromTemplate(engine, item, messageSendingConfiguration.SiteUrl, false, null);
                                }

                                SendMail(client, item.FromEmail, item.Email, item.Subject,
                                         body, item.Language, messageSendingConfiguration,
                                         (Dictionary<string, object>)item.Headers,
                                         item.Importance, item.Format, item.Attachments);

                                // Items of type QueueWithMailbox get no delegatee copies. Their
                                // status is also tracked per activity instance rather than per
                                // message.
                                if (item.MessageDeliveryItemType != MessageDeliveryItemType.QueueWithMailbox)
                                {
                                    SendEmailToDelegatees(client, engine, provider, item, item.FromEmail, messageSendingConfiguration,
                                                          doc, xsl, bodyToSend);
                                }

                                // Any exception from rendering, the main send or a delegatee body
                                // build lands in the catch below. The item is then marked Failed,
                                // and the loop moves on to the next item.
                                sendStatus = SendStatus.Sent;
                            }
                            catch (Exception ex)
                            {
                                LogExceptionMessage(ex, item.ActivityInstanceId.GetValueOrDefault(), item.Id, item.Email);
                                sendStatus = SendStatus.Failed;
                            }
                        }
                        finally
                        {
                            // Runs for every item, whether it succeeded or failed, so the retry
                            // count always advances on failure. SendRetries + 1 is the count
                            // including this attempt.
                            if (item.MessageDeliveryItemType != MessageDeliveryItemType.QueueWithMailbox)
                            {
                                UpdateMessageSendStatus(provider, item.Id, sendStatus, item.SendRetries + 1, messageSendingConfiguration.SendRetries);
                            }
                            else
                            {
                                UpdateSendStatusByActivityInstance(provider,item.ActivityInstanceId.GetValueOrDefault(), sendStatus, item.SendRetries + 1, messageSendingConfiguration.SendRetries);
                            }
                        }

                        // Added: Let other third party threads chance to resume execution.
                        System.Threading.Thread.Sleep(1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-item handler, such as service lookup, the
                // provider query, SMTP client creation or a status update that throws. The rest of
                // the page is then skipped, and the next call picks it up.
                var message = "SEQUENCE Background Runtime Service.\nSending e-mails.\n" + ex.Message;
                DiagnosticUtility.Runtime.TraceErrorData(message);
                DiagnosticUtility.EventLog.LogError(message, ex);
            }
        }

	    /// <summary>
	    /// Renders an item through its message template. The parameter dictionary is
	    /// case-insensitive, so "Subject" and "subject" in a template resolve to the same value.
	    /// For a delegatee copy, recipient becomes the delegatee's name and delegator becomes the
	    /// original recipient's name. Otherwise recipient is ToName, or the e-mail address when
	    /// ToName is blank.
	    /// </summary>
	    private string CreateBodyFromTemplate(IWorkflowEngine engine, MessageDeliveryItem messageDeliveryItem, string siteUrl, bool isDelegateeMessage,
                                            string delegateeName)
	    {
	        var messageTemplateParameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
	        {
	            {"subject", messageDeliveryItem.Subject},
	            {"body", messageDeliveryItem.Body},
	            {"isHtmlBody", messageDeliveryItem.Format == MessageFormat.Html },
	            {"isDelegateeMessage", isDelegateeMessage},
	            {"from", messageDeliveryItem.FromEmail},
	            {"recipient", isDelegateeMessage ? delegateeName : 
	                (string.IsNullOrWhiteSpace(messageDeliveryItem.ToName) ? messageDeliveryItem.Email : messageDeliveryItem.ToName)},
	            {"originalRecipient", messageDeliveryItem.ToName},
	            {"date", engine.EngineTimeToTime(engine.GetEngineTime(), messageDeliveryItem.TimeZone)},
	            {"duedate", messageDeliveryItem.DueDate},
	            {"actionUrl", messageDeliveryItem.ActionUrl},
	            {"hyperlink", messageDeliveryItem.Hyperlink },
	            {"workflowInstanceId", messageDeliveryItem.WorkflowInstanceId},
	            {"workflowId", messageDeliveryItem.WorkflowId},
	            {"workflowName", messageDeliveryItem.WorkflowName},
	            {"workflowAlias", messageDeliveryItem.WorkflowAlias },
	            {"activeWorkflowAlias", messageDeliveryItem.WorkflowSpaceAlias },
	            {"activityInstanceId", messageDeliveryItem.ActivityInstanceId},
	            {"activityId", messageDeliveryItem.ActivityId },
	            {"activityName", messageDeliveryItem.ActivityName },
	            {"activityAlias", messageDeliveryItem.ActivityAlias },
	            {"customType", messageDeliveryItem.CustomType},
	            {"delegator", isDelegateeMessage ? messageDeliveryItem.ToName : null },
	            {"delegatee", delegateeName },
	            {"isRtl", messageDeliveryItem.Language.TextInfo.IsRightToLeft }
	        };

	        // Stays null when the item has no one-click action, so templates can test
	        // oneClickAction for null. Otherwise each command carries its alias, description and a
	        // signed link from CreateOneClickActionCommandLink.
	        MessageOneClickActionView oneClickView = null;
	        if (messageDeliveryItem.ClickAction != null)
	        {
	            var commands = new List<MessageOneClickActionCommandView>();

	            foreach (var action in messageDeliveryItem.ClickAction.Commands)
	            {
	                var url = CreateOneClickActionCommandLink(engine, messageDeliveryItem, siteUrl, action);
	                var command = new MessageOneClickActionCommandView(action.Alias, action.Description, url);
                    commands.Add(command);
                }

	            oneClickView = new MessageOneClickActionView(commands);
	        }

	        messageTemplateParameters.Add("oneClickAction", oneClickView);
	        var invocationParameters = new MessageTemplateExpressionProperties(messageTemplateParameters);

	        return messageDeliveryItem.MessageTemplate.TemplateInvoker.Invoke(invocationParameters,
	            messageDeliveryItem.Language, true);
	    }

	    /// <summary>
	    /// XSLT path for the main recipient. It loads the transform for the item's culture, splits
	    /// the hyperlink, and builds the message XML. It then transforms the XML to HTML and
	    /// replaces the HTML-content placeholder. doc, xsl and htmlContentUrl are returned so
	    /// delegatee copies can reuse them without rebuilding.
	    /// </summary>
	    private String CreateMessageBodyFromXslt(IWorkflowEngine engine, MessageDeliveryItem messageDeliveryItem,
                                                 EmailSenderInfo emailSenderInfo, MessageSendingConfiguration messageSendingConfiguration,
                                                 out XmlDocument doc , out XslCompiledTransform xsl , out string htmlContentUrl)
        {
            StringBuilder stBodyBuilder = null;

            string hyperlink = null;
            var service = engine.GetServiceWithCheck<IWorkflowDefinitionService>();

            xsl = GetXslCompiledTransform(messageSendingConfiguration.MessageXsltFolder, messageDeliveryItem.Language);
            
            GetHyperlink(messageDeliveryItem, out hyperlink, out htmlContentUrl);

            doc = GetMessageXml(engine, messageDeliveryItem, messageSendingConfiguration.SiteUrl,
                                    messageSendingConfiguration.IsHtmlBody);            

            stBodyBuilder = TransformMessageToHtml(xsl, doc);

            GetHtmlContent(messageDeliveryItem, htmlContentUrl, stBodyBuilder);
            
            return stBodyBuilder.ToString();
        }

        /// <summary>
        /// Edits the shared message XML in place for one delegatee and re-renders it. recipientName
        /// becomes the delegatee's name, and originalRecipient becomes the original address as
        /// CDATA. The delegate and delegator attributes are filled in as well. The nodes are looked
        /// up by name, so this relies on the layout GetMessageXml builds. Because doc is shared,
        /// each delegatee overwrites the values the previous one set.
        /// </summary>
        private string CreateMessageBodyFromXsltForDelegator(MessageDeliveryItem messageDeliveryItem,
                                                             MessageDelegateItem messageDelegateItem, XmlDocument doc, 
                                                             XslCompiledTransform xsl, string htmlContentUrl)
        {
            StringBuilder stBodyBuilder = null;

            XmlElement messageNode = doc.DocumentElement;
            XmlAttribute delegateeNode = messageNode.Attributes["delegate"];
            XmlAttribute delegatorNode = messageNode.Attributes["delegator"];
            XmlNode recipientName = messageNode.SelectSingleNode("//recipientName");
            XmlNode originalRecipientNode = messageNode.SelectSingleNode("//originalRecipient");

            recipientName.InnerText = messageDelegateItem.Name;
    
            originalRecipientNode.RemoveAll();
            originalRecipientNode.AppendChild(doc.CreateCDataSection(messageDeliveryItem.Email));

            delegateeNode.InnerText = messageDelegateItem.Name;
            delegatorNode.InnerText = messageDeliveryItem.ToName;
            
            stBodyBuilder = TransformMessageToHtml(xsl, doc);

            GetHtmlContent(messageDeliveryItem, htmlContentUrl, stBodyBuilder);

            stBodyBuilder = TransformMessageToHtml(xsl, doc);

            GetHtmlContent(messageDeliveryItem, htmlContentUrl, stBodyBuilder);

            return stBodyBuilder.ToString();
        }

        /// <summary>
        /// Sends a copy of the message to each delegate address the provider returns for the item.
        /// A failed send is logged and the loop goes on, so one bad address does not stop the rest
        /// or change the main item's status. Building a body sits outside that try, so an exception
        /// there reaches SendEmails, which marks the item Failed.
        /// </summary>
        private void SendEmailToDelegatees(SmtpClient smtpClient, IWorkflowEngine engine, IMessageDeliveryDataProvider provider, MessageDeliveryItem messageDeliveryItem, 
            string fromEmail, MessageSendingConfiguration messageSendingConfiguration, XmlDocument doc, XslCompiledTransform xsl, string htmlContentUrl)
        {
            var delegatees = provider.GetDelegateEmails(messageDeliveryItem.Id);

            foreach (var messageDelegateItem in delegatees)
            {
                string messageToDelegatee = null;

                if (messageDeliveryItem.MessageTemplate == null)
                {
                    messageToDelegatee = CreateMessageBodyFromXsltForDelegator(messageDeliveryItem, messageDelegateItem, doc, xsl, htmlContentUrl);
                }
                else
                {
                    messageToDelegatee = CreateBodyFromTemplate(engine, messageDeliveryItem, messageSendingConfiguration.SiteUrl, true, messageDelegateItem.Name);
                }

                try
                {
                    SendMail(smtpClient, fromEmail, messageDelegateItem.Email, messageDeliveryItem.Subject,
                            messageToDelegatee, messageDeliveryItem.Language, 
                            messageSendingConfiguration, (Dictionary<string, object>)messageDeliveryItem.Headers,  
                            messageDeliveryItem.Importance, messageDeliveryItem.Format, 
                            messageDeliveryItem.Attachments);
                }
                catch (Exception ex)
                {
                    LogExceptionMessage(ex, messageDeliveryItem.ActivityInstanceId.GetValueOrDefault(), 
                                        messageDeliveryItem.Id, messageDelegateItem.Email);
                }
            }
        }

        /// <summary>
        /// Looks up the workflow's name, alias and space alias when the item has a workflow id.
        /// Without an id, all three come back as empty strings rather than null.
        /// </summary>
        private void GetWorkflowDetails(IWorkflowDefinitionService service, MessageDeliveryItem messageDeliveryItem, out string workflowName, out string workflowAlias, out string workflowSpaceAlias)
        {
            if (messageDeliveryItem.WorkflowId.HasValue)
            {
                var workflow = service.GetWorkflow(messageDeliveryItem.WorkflowId.GetValueOrDefault());
                workflowName = workflow.Name;
                workflowAlias = workflow.Alias;
                workflowSpaceAlias = workflow.Space.Alias;
            }
            else
            {
                workflowName = string.Empty;
                workflowAlias = string.Empty;
                workflowSpaceAlias = string.Empty;
            }
        }

        private void GetHyperlink(MessageDeliveryItem messageDeliveryItem, out string hyperlink, out string htmlContentUrl)
        {
            if (messageDeliveryItem.Hyperlink != null && messageDeliveryItem.Hyperlink.Contains(';'))
            {
                string[] linkPair = messageDeliveryItem.Hyperlink.Split(';');
                hyperlink = linkPair[0];
                htmlContentUrl = linkPair[1];
            }
            else
            {
                hyperlink = messageDeliveryItem.Hyperlink;
                htmlContentUrl = null;
            }
        }

        /// <summary>
        /// Replaces every "::HTML Content::" marker in the rendered body with HTML fetched from
        /// htmlContentUrl. With no URL, the markers are replaced by an empty string.
        /// StringBuilder.Replace changes the builder in place, so the caller sees the result.
        /// </summary>
        private void GetHtmlContent(MessageDeliveryItem messageDeliveryItem, string htmlContentUrl, StringBuilder builderMessage)
        {
            string strBody = String.Empty;

            if (htmlContentUrl != null && htmlContentUrl != String.Empty)
            {
                strBody = GetNewEmailBody(htmlContentUrl, messageDeliveryItem.WorkflowInstanceId,
                                          messageDeliveryItem.ActivityInstanceId, messageDeliveryItem.Id);
            }

            builderMessage = builderMessage.Replace("::HTML Content::", strBody);
        }

        /// <summary>
        /// Builds the XML input for the message XSLT. The root is &lt;message&gt;, with date,
        /// delegate, delegator and duedate attributes, and it has one child element per message
        /// field. Free text goes into CDATA sections, so markup in it survives unescaped. delegate
        /// and delegator are left empty here and are filled only for delegatee copies.
        /// </summary>
        private XmlDocument GetMessageXml(IWorkflowEngine engine, MessageDeliveryItem item, string siteUrl, bool isHtmlBody)
        {
            XmlDocument xml = new XmlDocument();
            string hyperlink = String.Empty;

            if (item.Hyperlink != null && item.Hyperlink != String.Empty)
            {
                // Only the part before the first ';' is the visible hyperlink; the rest is the
                // HTML-content URL handled by GetHyperlink.
                hyperlink = item.Hyperlink.Split(';')[0];
            }

            XmlElement messageNode = xml.CreateElement("message");
            xml.AppendChild(messageNode);

            // The subject is HTML-encoded before it goes into CDATA. SendMail later turns "&#39;"
            // back into an apostrophe.
            string subject = item.Subject == null ? String.Empty : AntiXss.HtmlEncode(item.Subject);
            DateTime dt = engine.EngineTimeToTime(engine.GetEngineTime(), item.TimeZone);
            XmlAttribute dateNode = xml.CreateAttribute("date");
            // "F" is the full date/time pattern of the item's culture. In en-US, for example, that
            // is "Monday, June 15, 2009 1:45:30 PM". A missing due date becomes an empty
            // attribute.
            dateNode.InnerText = dt.ToString("F", item.Language);

            XmlAttribute delegateNode = xml.CreateAttribute("delegate");

            XmlAttribute delegatorNode = xml.CreateAttribute("delegator");
            
            XmlAttribute dueDateNode = xml.CreateAttribute("duedate");
            dueDateNode.InnerText = item.DueDate.HasValue ? item.DueDate.Value.ToString("F", item.Language) : String.Empty;

            messageNode.Attributes.Append(dateNode);
            messageNode.Attributes.Append(delegateNode);
            messageNode.Attributes.Append(delegatorNode);
            messageNode.Attributes.Append(dueDateNode);

            XmlElement subjectNode = xml.CreateElement("subject");
            subjectNode.AppendChild(xml.CreateCDataSection(subject));
            messageNode.AppendChild(subjectNode);

            string body = item.Body;

            // When mail is sent as HTML, a plain-text body is HTML-encoded and wrapped in <pre> to
            // keep its line breaks and spacing. An empty body, or one that already starts with
            // "<pre>", is left as is.
            if (isHtmlBody && item.Format == MessageFormat.PlainText)
            {                
                if (body.Length > 0 && 
                    !body.StartsWith("<pre>"))
                {
                    body = String.Format("<pre>{0}</pre>", AntiXss.HtmlEncode(body));
                }
            }
            XmlElement bodyNode = xml.CreateElement("body");
            bodyNode.AppendChild(xml.CreateCDataSection(body));
            messageNode.AppendChild(bodyNode);

            XmlElement actionUrlNode = xml.CreateElement("actionUrl");
            actionUrlNode.AppendChild(xml.CreateCDataSection(item.ActionUrl));
            messageNode.AppendChild(actionUrlNode);

            XmlElement hyperlinkNode = xml.CreateElement("hyperlink");
            hyperlinkNode.AppendChild(xml.CreateCDataSection(hyperlink));
            messageNode.AppendChild(hyperlinkNode);

            XmlElement workflowInstanceIdNode = xml.CreateElement("workflowInstanceId");
            workflowInstanceIdNode.InnerText = item.WorkflowInstanceId.HasValue ? item.WorkflowInstanceId.ToString() : String.Empty;
            messageNode.AppendChild(workflowInstanceIdNode);

            XmlElement workflowIdNode = xml.CreateElement("workflowId");
            workflowIdNode.InnerText = item.WorkflowId.HasValue ? item.WorkflowId.Value.ToString("D") : String.Empty;
            messageNode.AppendChild(workflowIdNode);

            XmlElement workflowNameNode = xml.CreateElement("workflowName");
            workflowNameNode.InnerText = item.WorkflowName;
            messageNode.AppendChild(workflowNameNode);

            XmlElement workflowAliasNameNode = xml.CreateElement("workflowAlias");
            workflowAliasNameNode.InnerText = item.WorkflowAlias;
            messageNode.AppendChild(workflowAliasNameNode);

            XmlElement workflowSpaceAliasNode = xml.CreateElement("workflowSpaceAlias");
            workflowSpaceAliasNode.InnerText = item.WorkflowSpaceAlias;
            messageNode.AppendChild(workflowSpaceAliasNode);

            XmlElement activityInstanceIdNode = xml.CreateElement("activityInstanceId");
            activityInstanceIdNode.InnerText = item.ActivityInstanceId.HasValue ? item.ActivityInstanceId.ToString() : String.Empty;
            messageNode.AppendChild(activityInstanceIdNode);

            XmlElement activityIdNode = xml.CreateElement("activityId");
            activityIdNode.InnerText = item.ActivityId.HasValue ? item.ActivityId.Value.ToString("D") : String.Empty;
            messageNode.AppendChild(activityIdNode);

            XmlElement activityNameNode = xml.CreateElement("activityName");
            activityNameNode.InnerText = item.ActivityName != null ? item.ActivityName : String.Empty;
            messageNode.AppendChild(activityNameNode);

            XmlElement recipientName = xml.CreateElement("recipientName");
            recipientName.InnerText = item.ToName;
            messageNode.AppendChild(recipientName);

            XmlElement originalRecipientNode = xml.CreateElement("originalRecipient");
            originalRecipientNode.AppendChild(xml.CreateCDataSection(item.Email));
            messageNode.AppendChild(originalRecipientNode);

            XmlElement messageCustomTypeNode = xml.CreateElement("customType");
            // The custom type is written as an upper-case hyphenated GUID, so the XSLT can compare
            // it against a fixed upper-case form.
            messageCustomTypeNode.InnerText = item.CustomType.ToString("D").ToUpper();
            messageNode.AppendChild(messageCustomTypeNode);

            // Each one-click command becomes <commands>/<command>, with alias, description and a
            // path-encoded signed link the stylesheet can render as buttons.
            if (item.ClickAction != null)
            {
                XmlElement commandsNode = xml.CreateElement("commands");
                messageNode.AppendChild(commandsNode);

                foreach (OneClickActionCommand action in item.ClickAction.Commands)
                {
                    XmlElement commandNode = xml.CreateElement("command");
                    commandsNode.AppendChild(commandNode);

                    XmlElement aliasNode = xml.CreateElement("alias");
                    aliasNode.AppendChild(xml.CreateCDataSection(action.Alias));
                    commandNode.AppendChild(aliasNode);

                    XmlElement descriptionNode = xml.CreateElement("description");
                    descriptionNode.AppendChild(xml.CreateCDataSection(action.Description));
                    commandNode.AppendChild(descriptionNode);
                    
                    var link = CreateOneClickActionCommandLink(engine, item, siteUrl, action);
                    
                    var linkNode = xml.CreateElement("link");
                    linkNode.AppendChild(xml.CreateCDataSection(HttpUtility.UrlPathEncode(link)));
                    commandNode.AppendChild(linkNode);
                }
            }
            return xml;
        }

	    private string CreateOneClickActionCommandLink(IWorkflowEngine engine, MessageDeliveryItem item,
	        string siteUrl, OneClickActionCommand command)
	    {
	        var page = "WorkflowServices/RunTime.aspx";
	        var parameters = $"action={command.Name}&messageInstanceId={item.Id}";
	        var token = OcaAuthenticationTokenGenerator.GenerateTokenString(engine, page, parameters, item.ToId, DateTime.Now.AddDays(item.ClickAction.Expiration));
	        return $"{Path.Combine(siteUrl, page)}?auth={HttpUtility.UrlEncode(token)}&{parameters}";
        }

        /// <summary>
        /// Loads "&lt;xslFolder&gt;/&lt;culture name&gt;/MessageBody.xslt", for example
        /// ".../en-US/MessageBody.xslt". Each culture therefore needs its own stylesheet folder.
        /// </summary>
        private XslCompiledTransform GetXslCompiledTransform(string xslFolder, CultureInfo language)
        {
            string messageDirectory = Path.Combine(xslFolder, language.Name);
            string messageTransformPath = Path.Combine(messageDirectory, "MessageBody.xslt");
            XslCompiledTransform xslt = null;
            // Under Mono, starting the web runtime (HttpRuntime) outside a web application replaces
            // the application domain's configuration system, and the service then no longer finds
            // its own sections; its cache is used only where a web request is being served.
            bool useCache = HttpContext.Current != null && HttpRuntime.Cache != null;

            // The cache key is the file path, and the entry has a file dependency, so editing the
            // stylesheet evicts it and the next call reloads it. Without a current web request, a
            // new transform is compiled on every call.
            if (useCache && HttpRuntime.Cache[messageTransformPath] != null)
            {
                xslt = HttpRuntime.Cache[messageTransformPath] as XslCompiledTransform;
            }

            if (xslt == null)
            {
                xslt = new XslCompiledTransform();
                xslt.Load(messageTransformPath);

                if (useCache)
                {
                    var cacheDependency = new CacheDependency(messageTransformPath);
                    HttpRuntime.Cache.Insert(
                        messageTransformPath, xslt,
                        cacheDependency,
                        Cache.NoAbsoluteExpiration,
                        Cache.NoSlidingExpiration,
                        CacheItemPriority.NotRemovable,
                        null
                    );                    
                }
            }

            return xslt;
        }

        /// <summary>
        /// Runs the transform over the message XML and returns the StringWriter's underlying
        /// builder. Callers can then run the placeholder replacement on it in place without copying
        /// the string.
        /// </summary>
        private StringBuilder TransformMessageToHtml(XslCompiledTransform xsl, XmlDocument message)
        {
            StringBuilder body = null;
            using (var stringWriter = new StringWriter())
            using (var textWriter = new XmlTextWriter(stringWriter))
            {
                XmlWriterSettings output = xsl.OutputSettings.Clone();
                output.CheckCharacters = false;

                var inputNavigator = message.CreateNavigator();

                xsl.Transform(inputNavigator, null, textWriter);
                body = stringWriter.GetStringBuilder();
            }
            return body;
        }

        private string GetNewEmailBody(string url, long? workflowInstanceId, long? activityInstanceId, long messageInstanceId)
        {
            Stream responseStream = null;
            StreamReader readStream = null;
            WebRequest webRequest = null;
            string htmlBody = "";

            if (url == null || url.Trim() == String.Empty) return htmlBody;

            url = url.Trim();
            url = url + "?workflowInstanceId=" + workflowInstanceId + "&activityInstanceId=" + activityInstanceId + "&messageInstanceId=" + messageInstanceId;

            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = "http://" + url;
            }

            DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\nTest: URL=" + url + ".\n");

            try
            {
                Uri uri = new Uri(url);
                webRequest = WebRequest.Create(uri);
                WebResponse response = webRequest.GetResponse();

                responseStream = response.GetResponseStream();
                string encode = response.ContentType;
                // The response is always decoded as UTF-8, whatever charset its content type
                // names.
                Encoding l_encode = System.Text.Encoding.GetEncoding("UTF-8");

                readStream = new StreamReader(responseStream, l_encode);

                string line = readStream.ReadLine();

                // Lines are joined with no separator, so the line breaks of the fetched HTML are
                // dropped. This is harmless in HTML but merges words split across lines in plain
                // text.
                while (line != null)
                {
                    htmlBody += line;
                    line = readStream.ReadLine();
                }
            }
            catch (Exception ex)
            {
                var message = "SEQUENCE Background Runtime Service.\nSending e-mails.\n" + " Test: URL=" + url + ".\n" + ex.Message;
                DiagnosticUtility.Runtime.TraceErrorData(message);
                DiagnosticUtility.EventLog.LogError(message, ex);
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }

                if (readStream != null)
                {
                    readStream.Close();
                }

                if (responseStream != null)
                {
                    responseStream.Close();
                }
            }

            return htmlBody;
        }

        /// <summary>
        /// Builds the x-sequence-* mail headers from the item and configuration. A missing workflow
        /// instance is sent as "0", a missing workflow id as the empty GUID, and a missing due date
        /// as "0001-01-01 00:00:00". Dates use a fixed invariant-style pattern so they can be
        /// parsed back.
        /// </summary>
        public NameValueCollection GetHeaders(MessageDeliveryItem item, MessageSendingConfiguration configuration)
        {
            int outlookVersion = 0;
            NameValueCollection headers = null;

            headers = new NameValueCollection();

            headers.Add("x-sequence-uri", configuration.SiteUrl);
            headers.Add("x-sequence-messageinstanceid", item.Id.ToString());
            headers.Add("x-sequence-wsbase-uri", configuration.OutlookWebService);
            headers.Add("x-sequence-request-workflowinstanceid", !item.WorkflowInstanceId.HasValue ? "0" : item.WorkflowInstanceId.ToString());
            headers.Add("x-sequence-workflowid", item.WorkflowId.HasValue ? item.WorkflowId.ToString() : Guid.Empty.ToString());
            headers.Add("x-sequence-duedate", item.DueDate.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            headers.Add("x-sequence-hasreminder", item.HasReminder.ToString());
            headers.Add("x-sequence-reminddate", item.RemindDate.ToString("yyyy-MM-dd HH:mm:ss"));                                                

            if (outlookVersion != 0)
            {
                headers.Add("x-sequence-outlook-actions", (OutlookActionSupported.Complete | OutlookActionSupported.Retain | OutlookActionSupported.Decline).ToString());
            }
            else
            {
                headers.Add("x-sequence-outlook-actions", (OutlookActionSupported.Complete | OutlookActionSupported.Approve | OutlookActionSupported.Reject).ToString());
            }
            
            // The item's own headers are added last. NameValueCollection.Add keeps earlier values
            // under the same key, so a duplicate key yields a comma-joined value rather than an
            // override.
            if (item.Headers != null)
            {
                foreach (var kvp in item.Headers)
                {
                    headers.Add(kvp.Key, kvp.Value.ToString());
                }           
            }
            
            return headers;
        }

        /// <summary>
        /// Builds and sends one MailMessage. The body is carried only in an alternate view of the
        /// configured type. HTML bodies pass through an image-export transformation, and logo files
        /// are linked in. File attachments are added only when their total size fits the configured
        /// limit. Any exception from address parsing or the SMTP send goes to the caller.
        /// </summary>
        protected void SendMail(SmtpClient smtpClient, string from, string to, string subject, string body, CultureInfo language,
                                MessageSendingConfiguration configuration, IDictionary<string, object> headers, MessageImportance importance, MessageFormat format, List<MessageAttachmentDeliveryItem> attachments)
        {
            MailMessage mm = new MailMessage();
            mm.From = new MailAddress(from);
            mm.To.Add(to.Replace(';', ','));
            // Reverses the apostrophe encoding that the HTML encoding of the subject in
            // GetMessageXml can introduce, so the mail subject shows "'" rather than "&#39;".
            mm.Subject = subject == null ? string.Empty : subject.Replace("&#39;", "'");
            mm.BodyEncoding = Encoding.UTF8;
            mm.SubjectEncoding = Encoding.UTF8;
            mm.IsBodyHtml = configuration.IsHtmlBody;
            mm.Priority = importance == MessageImportance.High ? MailPriority.High : MailPriority.Normal;
            
            string type = null;

            if (configuration.IsHtmlBody)
            {
                type = "text/html";

                // The HTML body is parsed, passed through a transformation that is given the
                // attachment list, and serialized back before the view is built.
                var doc = HtmlDocument.LoadFromString(body);
                var attachmentsToSend = new List<Attachment>();
                var transform = new AttachmentBase64ImageExportTransformation(attachmentsToSend);

                doc.ApplyTransformations(new AttachmentBase64ImageExportTransformation(attachmentsToSend));
                body = doc.ToString();

                mm.Attachments.AddRange(transform.LinkedResources);
            }
            else
            {
                type = "text/plain";
            }
            
            AlternateView view = AlternateView.CreateAlternateViewFromString(body , null, type);

            DiagnosticUtility.Runtime.TraceInformationData(string.Format("From: {0}\nTo: {1}\n", from, to));

            // Headers with a null or empty value are skipped rather than added as empty header
            // lines.
            if (headers != null)
            {
                foreach (string key in headers.Keys)
                {
                    var value = headers[key]?.ToString();

                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    mm.Headers.Add(key, value);
                }
            }

            string messageLogosDirectory = Path.Combine(configuration.MessageLogosFolder, language.Name);
            
            // Every file in the culture's logo folder is linked into the HTML view. Its Content-ID
            // is the file name, so the stylesheet can reference "cid:logo.png" for a file named
            // logo.png.
            if (configuration.SendLogos && configuration.IsHtmlBody && Directory.Exists(messageLogosDirectory))
            {
                string[] logoPaths = Directory.GetFiles(messageLogosDirectory);

                if (logoPaths != null && logoPaths.Length > 0)
                {
                    foreach (string logoPath in logoPaths)
                    {
                        LinkedResource logo = new LinkedResource(logoPath);
                        logo.ContentId = Path.GetFileName(logoPath);

                        view.LinkedResources.Add(logo);
                    }
                }
            }

            mm.AlternateViews.Add(view);

            // Attachment streams are built first so their total size can be checked before any are
            // added to the message.
            List<Attachment> attachmentsList = new List<Attachment>();
            long totalSize = 0;

            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    Attachment messageAttachment = new Attachment(new MemoryStream(attachment.Content), new ContentType(attachment.ContentType));
                    messageAttachment.Name = attachment.FileName;
                    totalSize += messageAttachment.ContentStream.Length;

                    attachmentsList.Add(messageAttachment);
                }
            }

            // totalSize is in bytes and is divided by 1024 with integer division. For example,
            // 5,000,000 bytes gives 4882 KB, and the attachments go out only if the limit is at
            // least 4882. Over the limit, none are attached and the message is still sent without
            // them.
            if (totalSize > 0 && (totalSize / 1024) <= configuration.AttachmentLimitationSize)
            {
                foreach (var attachment in attachmentsList)
                {
                    mm.Attachments.Add(attachment);
                }
            }

            DiagnosticUtility.Runtime.TraceInformationData($"SendMail. Sending mail to {to}");
            
            smtpClient.Send(mm);

            DiagnosticUtility.Runtime.TraceInformationData($"SendMail. Succeeded to send mail to {to}");
        }

        /// <summary>
        /// Logs a send failure with the activity instance, message id and address, followed by the
        /// message of each inner exception in order. An outer "SMTP failure" wrapping "Mailbox
        /// unavailable" produces both lines.
        /// </summary>
        private void LogExceptionMessage(Exception ex, long activityInstanceId, long messageInstanceId, string email)
        {
            var messageStringbuilder = new StringBuilder(ex.Message);
            var exception = ex;

            messageStringbuilder.AppendFormat("\nActivity Instance: {0}", activityInstanceId);
            messageStringbuilder.AppendFormat("\nMessage Instance: {0}", messageInstanceId);
            messageStringbuilder.AppendFormat("\nE-mail Address: {0}", email);
            
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
                messageStringbuilder.AppendFormat("\n{0}", exception.Message);
            }

            var message = "SEQUENCE Background Runtime Service.\nSending e-mails.\nFailed to send mail: " + messageStringbuilder;

            DiagnosticUtility.Runtime.TraceErrorData(message);
            DiagnosticUtility.EventLog.LogError(message, ex);
        }

        /// <summary>
        /// Applies the retry limit to a per-message status. Sent is stored as is. Failed is stored
        /// only once the attempt count reaches the limit; before that, the message is reset to
        /// NotSent with the new count. With a limit of 3, a failure at count 2 stores NotSent, 2,
        /// and the next failure stores Failed, 3. NotSent input writes nothing.
        /// </summary>
        private void UpdateMessageSendStatus(IMessageDeliveryDataProvider provider, long messageInstanceId, SendStatus sendStatus,
                                             int sendRetries, int maxSendRetries)
        {
            if ((sendStatus == SendStatus.Sent) ||
                (sendStatus == SendStatus.Failed && maxSendRetries <= sendRetries))
            {
                provider.UpdateSendStatus(messageInstanceId, sendStatus, sendRetries);
            }
            else if (sendStatus == SendStatus.Failed)
            {
                provider.UpdateSendStatus(messageInstanceId, SendStatus.NotSent, sendRetries);
            }
        }

        /// <summary>
        /// Same retry rule as UpdateMessageSendStatus, but the provider updates the status by
        /// activity instance rather than by message id.
        /// </summary>
        private void UpdateSendStatusByActivityInstance(IMessageDeliveryDataProvider provider, long activityInstanceId, SendStatus sendStatus, int sendRetries, int maxSendRetries)
        {
            if ((sendStatus == SendStatus.Sent) ||
                (sendStatus == SendStatus.Failed && maxSendRetries <= sendRetries))
            {
                provider.UpdateSendStatusByActivityInstance(activityInstanceId, sendStatus, sendRetries);
            }
            else if (sendStatus == SendStatus.Failed)
            {
                provider.UpdateSendStatusByActivityInstance(activityInstanceId, SendStatus.NotSent, sendRetries);
            }
        }

        /// <summary>
        /// A custom link always wins. Otherwise, messages with an activity instance go to
        /// Runtime.aspx and those without go to ShowMessage.aspx.
        /// </summary>
        private string GetPage(MessageType messageType, bool hasActivityInstance, string customLink)
        {
            if (!string.IsNullOrEmpty(customLink))
            {
                return customLink;
            }

            if (!hasActivityInstance)
            {
                return "ShowMessage.aspx";
            }

            return "Runtime.aspx";
        }

        /// <summary>
        /// Picks the From address. In system-default mode, the message type's sender mode chooses
        /// whose user record supplies the address. In any other mode, the message sender's user
        /// record is used. Each path falls back to the workflow's predefined sender address, which
        /// is keyed by workflow id, or the empty GUID when the item has none.
        /// </summary>
        private string CalculateSenderEmail(MessageDeliveryItem item, EmailSenderInfo emailSenderInfo)
        {
            string senderEmail = null;
            string predefinedEmail = emailSenderInfo.PredefinedSenderEmails[item.WorkflowId.GetValueOrDefault()];

            if (item.SenderMode == MessageSenderMode.SystemDefault)
            {
                var messageType = emailSenderInfo.MessageTypes[item.CustomType];

                if (messageType != null)
                {
                    switch (messageType.SenderMode)
                    {
                        case MessageSystemSenderMode.ActivityInstanceCreator:
                            senderEmail = CalculateSenderEmailByUserId(item.ActivityInstanceCreatorId.GetValueOrDefault(), predefinedEmail);
                            break;
                        case MessageSystemSenderMode.WorkflowInstanceCreator:
                            senderEmail = CalculateSenderEmailByUserId(item.WorkflowInstanceCreatorId.GetValueOrDefault(), predefinedEmail);
                            break;
                        case MessageSystemSenderMode.MessageSender:
                            senderEmail = CalculateSenderEmailByUserId(item.FromId, predefinedEmail);
                            break;
                        case MessageSystemSenderMode.WorkflowInstanceOwner:
                            senderEmail = CalculateSenderEmailByUserId(item.WorkflowInstanceOwnedById.GetValueOrDefault(), predefinedEmail);
                            break;
                        default:
                            senderEmail = predefinedEmail;
                            break;
                    }
                }
                else
                {
                    senderEmail = predefinedEmail;
                }
            }
            else
            {
                senderEmail = CalculateSenderEmailByUserId(item.FromId, predefinedEmail);
            }

            return senderEmail;
        }

        /// <summary>
        /// Returns the user's e-mail address. It falls back to defaultEmail when the id is zero or
        /// negative, the user is not found, or the user has no address. It uses the static
        /// WorkflowRuntime.Engine rather than an engine passed in.
        /// </summary>
        private string CalculateSenderEmailByUserId(int userId, string defaultEmail)
        {
            string email = null;
            var engine = WorkflowRuntime.Engine;
            var iObs = engine.GetService<IObsService>();

            if (userId > 0)
            {
                var user = iObs.GetUserByUserId(userId);

                if (user != null)
                {
                    email = user.Email;

                    if (String.IsNullOrEmpty(email))
                    {
                        email = defaultEmail;
                    }
                }
                else
                {
                    email = defaultEmail;
                }
            }
            else
            {
                email = defaultEmail;
            }

            return email;
        }

        private string CalculateActionUrl(IWorkflowEngine engine, MessageSendingConfiguration messageSendingConfiguration, MessageDeliveryItem messageDeliveryItem)
        {
            string actionUrl = null;

            if (messageDeliveryItem.MessageDeliveryItemType == MessageDeliveryItemType.EmailOnly && messageDeliveryItem.CustomType != ReminderMessageType)
            {
                actionUrl = messageSendingConfiguration.SiteUrl.Replace("_layouts/", string.Empty);
            }
            else if ((messageDeliveryItem.MessageDeliveryItemType != MessageDeliveryItemType.EmailOnly && !String.IsNullOrEmpty(messageDeliveryItem.ToName)) ||
                        (messageDeliveryItem.MessageDeliveryItemType == MessageDeliveryItemType.EmailOnly && messageDeliveryItem.CustomType == ReminderMessageType))
            {
                // Reminders always count as having an activity instance, so they use Runtime.aspx
                // unless a custom link is set.
                var page = GetPage(messageDeliveryItem.MessageType, messageDeliveryItem.CustomType != ReminderMessageType ? 
                    messageDeliveryItem.ActivityInstanceId.HasValue : true, messageDeliveryItem.CustomLink);
                actionUrl = messageSendingConfiguration.SiteUrl + page;
                // A custom link may already carry a query, such as "Custom.aspx?x=1", so the next
                // parameter is joined with "&" instead of "?".
                actionUrl += actionUrl.IndexOf("?") < 0 ? "?" : "&";

                if (messageDeliveryItem.CustomType == SharingMessageType)
                {
                    actionUrl += "workflowInstanceId=" + messageDeliveryItem.WorkflowInstanceId;
                }
                else if (messageDeliveryItem.CustomType == ReminderMessageType)
                {
                    // A reminder's link points to the task it reminds about: the related task
                    // instance is looked up from the reminder's message and recipient and used as
                    // messageInstanceId.
                    var instance = engine.GetService<IMessagingInternalService>().GetTaskReminderInstanceByMessageInstance(
                        messageDeliveryItem.Id, messageDeliveryItem.ToId);
                    actionUrl += "messageInstanceId=" + instance.RelatedTaskInstanceId;
                }
                else
                {
                    actionUrl += "activityInstanceId=" + messageDeliveryItem.ActivityInstanceId;
                    actionUrl += "&messageInstanceId=" + messageDeliveryItem.Id;
                }
            }
            else
            {
                actionUrl = messageSendingConfiguration.SiteUrl;                
            }

            return actionUrl;
        }
    }
}
