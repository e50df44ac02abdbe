/*
 * Answers an XML HTTP request by evaluating one named property of the current activity's message
 * for a given workflow instance. Page_Load reads the ids and the property name from the posted
 * root element and sets WorkflowId and ActivityId before this.Activity is used. It writes either
 * <root><name>value</name></root> or <root><error>message</error></root>. SqExpression properties
 * are invoked against the workflow instance and the optional activity instance; other properties
 * are returned as their ToString text.
 */
using System;
using System.Reflection;
using System.Xml;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class XMLHttpCalcMessage : ActivityPage<Activity>
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.ContentType = "text/xml";
			Response.Charset = "UTF-8";
			XmlDocument xmlRequest = new XmlDocument();
			using (System.Xml.XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
			{
				xmlRequest.Load(reader);
			}

			long workflowInstanceId;
			// An id that does not parse leaves workflowInstanceId at 0.
			long.TryParse(xmlRequest.SelectSingleNode("//root/workflowInstanceId").InnerText, out workflowInstanceId);
			// These Guid parses run outside the try, so a malformed id ends the request before any
			// XML is written.
			WorkflowId = new System.Guid(xmlRequest.SelectSingleNode("//root/workflowId").InnerText);
			ActivityId = new System.Guid(xmlRequest.SelectSingleNode("//root/activityId").InnerText);
			string name = xmlRequest.SelectSingleNode("//root/propertyName").InnerText;

			// The value stays empty, giving an empty element, when the activity is not a message
			// activity or the expression property is null.
			object value = string.Empty;


			System.Xml.XmlTextWriter xmlw = new System.Xml.XmlTextWriter(Response.Output);
			xmlw.WriteStartDocument(true);
			xmlw.WriteStartElement("root");
			try
			{
				WorkflowInstance workflowInstance = this.ExecutionService.GetWorkflowInstance(workflowInstanceId);

				ActivityInstance activityInstance = null;

				SelleZo.Sequence.Activities.IMessageActivity activity = this.Activity as SelleZo.Sequence.Activities.IMessageActivity;

				long activityInstanceId;
				// activityInstanceId is optional; when it does not parse, the expression runs with
				// a null activity instance.
				if (long.TryParse(xmlRequest.SelectSingleNode("//root/activityInstanceId").InnerText, out activityInstanceId))
				{
					activityInstance = workflowInstance.GetActivityInstance(activityInstanceId);
				}

				if (activity != null)
				{
					PropertyInfo prop = activity.Message.GetType().GetProperty(name);
					// IsAssignableFrom is true when the property's type is SqExpression or one of
					// its base types or interfaces.
					if (prop != null && prop.PropertyType.IsAssignableFrom(typeof(SqExpression)))
					{
						SqExpression expression = (SqExpression)prop.GetValue(activity.Message, null);

						if (expression != null)
						{
							value = expression.Invoke<string>(workflowInstance, activityInstance);
						}
					}
					else
					{
						value = prop.GetValue(activity.Message, null);
					}
				}

				if (value == null)
				{
					throw new Exception("The system could not calculate the expression");
				}
				else
				{
					// The property name is used as the element name, so it must be a valid XML
					// name.
					xmlw.WriteElementString(name, value.ToString());
				}
			}
			catch (System.Exception exception)
			{
				DiagnosticUtility.EventLog.LogError(exception.Message, exception);
				xmlw.WriteElementString("error", exception.Message);
			}
			finally
			{
				if (xmlw != null)
				{
					xmlw.WriteEndDocument();
					xmlw.Close();
				}
			}
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
	}
}
