/*
 * Reads the workflow, element id and element type from an XML request body before page
 * initialization.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using System;
	using System.Xml;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Utility;

	public class SourceControlPage : WorkflowPage
	{
		protected Guid workflowElementId;
		protected Guid workflowElementType;

		protected override void OnPreInit(EventArgs e)
		{
			try 
			{
				var doc = new XmlDocument();
				using (var reader = XmlReaderUtil.CreateSafeXmlReader(this.Request.InputStream))
				{
					doc.Load(reader);	
				}
				
				// Runs inside the try, so a missing node, a bad GUID or an override's exception is
				// ignored, and ids not yet assigned keep their defaults.
				InitializeMembersFromXml(doc);
			}
			catch
			{
			}

			base.OnPreInit(e);
		}

		protected virtual void InitializeMembersFromXml(XmlDocument doc)
		{
			this.WorkflowId = new Guid(doc.SelectSingleNode("//root/workflowId").InnerText);
			this.workflowElementId = new Guid(doc.SelectSingleNode("//root/workflowElementId").InnerText);
			this.workflowElementType = new Guid(doc.SelectSingleNode("//root/workflowElementType").InnerText);
		}
	}
}
