/*
 * Stores client event code, posted as XML, into the form being designed. The text of the posted
 * root element's first child becomes form.ClientCode, and SubmitChanges persists it before the
 * edit context is disposed.
 */
using System;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class XMLHttpSaveEvents : FormPage
	{
		protected HtmlForm Form1;

		protected override bool IsActionPage
		{
			get
			{
				return true;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			System.Xml.XmlDocument xmlRequest = new System.Xml.XmlDocument();
			using (System.Xml.XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream)) {
				xmlRequest.Load(reader);
			}
			// XmlNode.Value holds text only for text-like nodes; if the first child is an element,
			// this is null.
			string eventsCode = xmlRequest.DocumentElement.ChildNodes.Item(0).Value;
			using (IFormEditContext context = FormDesigner.RequestEditContext())
			{
				Form form = context.Form;
				form.ClientCode = eventsCode;
				context.SubmitChanges();
			}
		}
	}
}
