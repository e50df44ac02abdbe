/*
 * Answers an XML HTTP request whose body holds SPName, fieldId and formId. It builds that
 * procedure's parameter list for the field, validates the procedure, and writes a root element
 * holding the validation message in a CDATA section followed by the parameter XML. Errors before
 * the write are logged and nothing is written.
 */
#region

using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;

#endregion

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls
{
	public class xmlHttpGetSPParameters : FormActivityPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			this.Response.ContentType = "text/xml";
			this.Response.Charset = "UTF-8";

			XmlDocument inputXml = new XmlDocument();
			string parameters = null;

			try
			{
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.Request.InputStream))
				{
					inputXml.Load(reader);
				}

				string SPName = inputXml.SelectSingleNode("//SPName").InnerText;
				Guid fieldId = new Guid(inputXml.SelectSingleNode("//fieldId").InnerText);
				// FormId is set from the posted XML before FormObj is used to find the field.
				this.FormId = new Guid(inputXml.SelectSingleNode("//formId").InnerText);

				var field = (SPComboField)this.FormObj.GetField(fieldId);

				SqlCommand command = CommandBuilder.BuildCommand(SPName, field, out parameters);

				string message = CommandBuilder.ValidateStoredProcedure(command);

				// The message sits in CDATA so markup characters in it need no escaping.
				parameters = String.Format("<root><NotValidSPMessage><![CDATA[{0}]]></NotValidSPMessage>{1}</root>", message, parameters);
				this.Response.Write(parameters);
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/Controls/xmlHttpGetSPParameters.aspx", "Page_Load");
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
	}
}
