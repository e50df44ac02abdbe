/*
 * Returns, as XML, the sorted display names of the recipients an activity's message would reach
 * for a given workflow instance. The request supplies workflowInstanceId, workflowId and
 * activityId. The response is <root><recipients> with one recipient element per resolved user.
 * When the instance is not found or evaluation throws, an error element is written inside
 * recipients instead.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class XMLHttpPreviewDistributionList : ActivityPage<Activity>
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
			long.TryParse(xmlRequest.SelectSingleNode("//root/workflowInstanceId").InnerText, out workflowInstanceId);
			this.WorkflowId = new System.Guid(xmlRequest.SelectSingleNode("//root/workflowId").InnerText);
			this.ActivityId = new System.Guid(xmlRequest.SelectSingleNode("//root/activityId").InnerText);

			System.Xml.XmlTextWriter xmlw = new System.Xml.XmlTextWriter(Response.Output);
			xmlw.WriteStartDocument(true);
			xmlw.WriteStartElement("root");
			xmlw.WriteStartElement("recipients");
			try
			{
				WorkflowInstance workflowInstance = this.ExecutionService.GetWorkflowInstance(workflowInstanceId);

				if (workflowInstance != null)
				{
					SelleZo.Sequence.Activities.IMessageActivity activity = this.Activity as SelleZo.Sequence.Activities.IMessageActivity;
					if (activity != null)
					{
						// Recipients are calculated with no activity instance and a null int
						// argument.
						HashSet<RecipientCreationResult> recipientList = activity.Message.CalculateRuntimeRecipients(workflowInstance, (ActivityInstance)null, default(int?));

						List<string> names = new List<string>();
						foreach (RecipientCreationResult result in recipientList)
						{
							// Each recipient has its own try, so a user id that cannot be resolved
							// is logged and skipped while the others still appear.
							try
							{
								names.Add(this.ObsService.GetUserByUserId(result.UserId).DisplayName);
							}
							catch (Exception ex)
							{
								DiagnosticUtility.EventLog.LogError(String.Format("Invalid recipient id: {0}", result.UserId), ex);
							}
						}

						// The default string comparer is culture-sensitive, so for example "anna"
						// sorts before "Bob".
						names.Sort();

						foreach (string name in names)
						{
							xmlw.WriteElementString("recipient", name);
						}
					}
				}
				else
				{
					xmlw.WriteElementString("error", "Workflow instance id is not valid.");
				}
			}
			catch (System.Exception exception)
			{
				xmlw.WriteElementString("error", exception.Message);
			}
			finally
			{
				if (xmlw != null)
				{
					// WriteEndDocument closes every open element, recipients and root included,
					// even after an error.
					xmlw.WriteEndDocument();
					xmlw.Close();
				}
			}
		}

		#region Web Form Designer generated code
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
		#endregion
	}
}
