/*
 * Image-field step of the form designer. Page_Load emits the form id, field id and NewType as
 * script variables and titles the page with the field name. Cancel removes the field from the
 * form, while Next stores the uploaded file as an image blob, sets the field's size and image id,
 * and submits the change. Both end by registering a FinishJob call for the browser with the field
 * name and its design-mode HTML, which is empty after a cancel.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Design.Web.UI.Forms;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	using ImageField = SelleZo.Sequence.Forms.ImageField; // the form designer's image field
	public partial class SequenceImage : FormFieldPage
	{
		Guid fieldId;
		ImageField imageField = null;

		protected void Page_Load(object sender, EventArgs e)
		{
			NextBtn.Attributes.Add("onclick", "return btnNext_onclick()");

			fieldId = new Guid(Request.QueryString["fieldId"]);
			imageField = (ImageField) FormDesigner.Field;
			this.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "Script",
				"<script type=\"text/javascript\">\n" +
				"<!--\n" +
				"\t" + "var formId = \"" + FormDesigner.FormId + "\";\n" +
				"\t" + "var  fieldId = \"" + fieldId + "\";\n" +
				"\t" + "var NewType = \"" + HttpUtility.JavaScriptStringEncode(Request.QueryString["NewType"]) + "\";\n" +
				"//-->\n" +
				"</script>\n");
			this.TitleTd.InnerHtml = " Set " + imageField.Name + " image file";
		}

		protected void CancelBtn_Click(object sender, System.EventArgs e)
		{

			using (IFormEditContext context = this.FormDesigner.RequestEditContext())
			{
				Form form = context.Form;
				FormField field = form.GetField(this.fieldId);
				// Cancel deletes the whole field, since the field itself is removed from the
				// form's Fields.
				form.Fields.Remove(field);

				context.Validate();
				context.SubmitChanges();

				this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "finish",
					string.Format("<script type=\"text/javascript\" for=\"window\" event=\"onload\">\n<!--\n\tFinishJob(\"{0}\", \"{1}\");\n//-->\n</script>\n",
					field.Name, string.Empty));
			}
		}

		protected void NextBtn_Click(object sender, System.EventArgs e)
		{
			BinaryReader pReader = null;
			try
			{
				HttpPostedFile pf = Request.Files.Get("file1");

                pReader = new BinaryReader(pf.InputStream);

				bool isLtr = !this.FormDesigner.UICulture.TextInfo.IsRightToLeft;

				int len = pf.ContentLength;

				// The whole upload is read into memory, with ContentLength as the byte count.
				byte[] imgData = pReader.ReadBytes(len);

				// Only the file name is checked against MimeTypes, and the content type is also
				// taken from the name; a refused name throws into the catch below.
				if (MimeTypes.IsAllowed(pf.FileName))
				{
					string contentType = MimeTypes.GetContentType(pf.FileName);

					BlobResource pr = new BlobResource(BlobResourceType.Image, contentType, len, imgData);
					IBlobResourceService pres = WorkflowEngineExtensions.GetServiceWithCheck<IBlobResourceService>(Global.Engine);
					pres.AddResource(pr);

					using (IFormFieldEditContext context = this.FormDesigner.RequestFieldEditContext())
					{
                        ImageField imgField = (ImageField)context.Field;

						// Width and height must be integer text; anything else makes Int32.Parse
						// throw, which also ends in the failure alert.
						imgField.Style.Height = Int32.Parse(txtHeight.Value);
						imgField.Style.Width = Int32.Parse(txtWidth.Value);
						imgField.ImageId = pr.Id;

						context.Validate();
						context.SubmitChanges();

						string imgHtmlText = imgField.DisplayFieldDesignMode(this.FormDesigner.Form.IsMultiple, isLtr);

						// Line breaks are removed and quotes escaped so the HTML fits inside the
						// double-quoted FinishJob argument.
						imgHtmlText = imgHtmlText.Replace("\r\n", "").Replace("\"", "\\\"");

						this.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "finish",
							string.Format("<script type=\"text/javascript\" for=\"window\" event=\"onload\">\n<!--\n\tFinishJob(\"{0}\", \"{1}\");\n//-->\n</script>\n",
							imgField.Name, imgHtmlText));
					}
				}
				else
				{
					throw new Exception("This file type is not allowed to be uploaded!");
				}
			}
			catch (Exception ex)
			{
                // Any failure, from reading the file to submitting the field, is logged and
                // reported with a generic alert, and the browser goes back to the previous page.
                Util.LogError(ex, "SequenceImage.aspx", "Page_Load");
				Response.Write("<script type=\"text/javascript\">\n");
				Response.Write("<!--\n\t");
				Response.Write("alert(\"Failed to upload the file!\\n\\nPossible causes:\\n--------------------\\nThis type of file is not allowed to be uploaded.\\nThe file is corrupted.\\nIIS is not configured to upload large amount of bytes.\")\n\t");
				Response.Write("window.history.back()\n");
				Response.Write("//-->\n");
				Response.Write("</script>\n");
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
		#endregion
	}
}
