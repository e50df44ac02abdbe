/*
 * Runs a modal dialog page in which the user edits an XML schema as text, typed or loaded from a
 * single uploaded file, and returns it to the opening window. The text box is seeded once from the
 * options parsed out of the request query. Uploads overwrite its content. A server validator
 * parses the text as an XSD before OK is allowed. OK and Cancel both answer with a small script
 * page that calls top.closeDialog, and only OK sets window.returnValue first.
 */
using System;
using System.IO;
using System.Text;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Provides the schema wizard for REST service consumers.
	/// </summary>
	public class RestServiceConsumerSchemaWizard : SystemDefinitionObjectWizard
	{
		/// <summary>
		/// The wizard form.
		/// </summary>
		protected WizardForm WizardForm;

		/// <summary>
		/// The schema page.
		/// </summary>
		protected WizardTemplatedPage SchemaPage;

		#region Options
		/// <summary>
		/// Built lazily on first use and then reused for the rest of the request, so the query is
		/// parsed at most once per page instance.
		/// </summary>
		private RestServiceConsumerSchemaWizardOptions options;
		private RestServiceConsumerSchemaWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new RestServiceConsumerSchemaWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}
		#endregion

		#region Controls
		/// <summary>
		/// Gets the schema editor text box.
		/// </summary>
		/// <value>The schema editor text box.</value>
		private System.Web.UI.WebControls.TextBox SchemaEditorTextBox { get { return SchemaPage.FindControl<System.Web.UI.WebControls.TextBox>("SchemaTextBox"); } }

		/// <summary>
		/// Gets the schema upload.
		/// </summary>
		/// <value>The schema upload.</value>
		private RadAsyncUpload SchemaUpload { get { return SchemaPage.FindControl<RadAsyncUpload>("AsyncSchemaUpload"); } }
		#endregion

		#region Events
		/// <summary>
		/// Raises the <see cref="E:Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Handlers are attached on every load, postbacks included, because event wiring does
			// not persist between requests; without this the OK and Cancel clicks would raise
			// nothing on postback.
			this.WizardForm.OkButtonClick +=
				new EventHandler(this.OnWizardFormOkButtonClick);
			this.WizardForm.CancelButtonClick +=
				new EventHandler(this.OnWizardFormCancelButtonClick);
			// Limiting the upload to one file input matches the upload handlers, which only ever
			// read the first file.
			SchemaUpload.MaxFileInputsCount = 1;
			SchemaUpload.InitialFileInputsCount = 1;
		}

		/// <summary>
		/// Raises the <see cref="E:PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Seeding only on the first request keeps the user's edits and uploaded text from
			// being replaced by the original value on later postbacks.
			if (!IsPostBack)
			{
				SchemaEditorTextBox.Text = Options.Value;
			}
		}

		/// <summary>
		/// Called when [wizard form cancel button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnWizardFormCancelButtonClick(Object sender, EventArgs e)
		{
			// Returns no value; the script only asks the top window to close this dialog, and
			// Response.End stops the page so nothing else is rendered after it.
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			this.Response.End();
		}

		/// <summary>
		/// Called when [wizard form ok button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnWizardFormOkButtonClick(Object sender, EventArgs e)
		{
			// If the schema validator has marked the page invalid, the dialog stays open and shows
			// the validation message instead of closing.
			if (!Page.IsValid)
			{
				return;
			}
			try
			{
				this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				this.Response.Write("window.returnValue=");
				// The schema text is escaped as a JavaScript string literal by JsUtil so that
				// quotes and line breaks in the XML cannot break the script.
				this.Response.Write(JsUtil.EncloseJsValueString(SchemaEditorTextBox.Text));
				this.Response.Write(";\n");
				this.Response.Write("top.closeDialog(window)\n");
				this.Response.Write("\n//-->\n</script></head><body></body></html>");
				// Response.End ends the request by throwing ThreadAbortException; the empty catch
				// below lets that pass quietly so only other failures reach the error display.
				this.Response.End();
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception exc)
			{
				this.GetService<IUIService>().ShowError(exc);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Called when [upload file button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected void OnUploadFileButtonClick(object sender, EventArgs e)
		{
			// Does nothing when no file was posted; otherwise the whole first file replaces the
			// editor text, read by a StreamReader that defaults to UTF-8 and honours a byte order
			// mark.
			if (SchemaUpload.UploadedFiles.Count > 0)
			{
				using (StreamReader reader = new StreamReader(SchemaUpload.UploadedFiles[0].InputStream))
				{
					SchemaEditorTextBox.Text = reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Called when a file is uploaded by the async schema upload.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SelleZo.Rad.Web.UI.FileUploadedEventArgs"/> instance containing the event data.</param>
		protected void OnAsyncSchemaUploadFileUploaded(object sender, FileUploadedEventArgs e)
		{
			// Same as the button path but driven by the upload control's per-file event, so each
			// uploaded file in turn overwrites the text box.
			using (StreamReader reader = new StreamReader(e.File.InputStream))
			{
				SchemaEditorTextBox.Text = reader.ReadToEnd();
			}
		}
		#endregion

		#region Validation
		/// <summary>
		/// Called when [schema validator server validate].
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="args">The <see cref="System.Web.UI.WebControls.ServerValidateEventArgs"/> instance containing the event data.</param>
		protected void OnSchemaValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			try
			{
				// The text is turned into UTF-8 bytes so XmlSchema.Read can parse it from a
				// stream; with a null validation handler any schema or XML error is thrown rather
				// than reported through a callback.
				using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(args.Value)))
				{
					ms.Flush();
					ms.Seek(0, SeekOrigin.Begin);
					XmlSchema.Read(ms, null);
				}
			}
			catch (Exception exception)
			{
				// Any failure, malformed XML or an invalid schema alike, marks the value invalid,
				// which makes Page.IsValid false in the OK handler, and shows the parser's
				// message; on success IsValid is left as the framework set it.
				args.IsValid = false;
				this.GetService<IUIService>().ShowMessage(exception.Message);
			}
		}
		#endregion
	}

	/// <summary>
	/// Provides options for <see cref="RestServiceConsumerSchemaWizard"/>.
	/// </summary>
	public class RestServiceConsumerSchemaWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestServiceConsumerSchemaWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public RestServiceConsumerSchemaWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			// This constructor sets up how a caller opens the dialog; the two-argument one below
			// only rebuilds options from a query inside the dialog itself.
			Url = "~/Web/UI/ServiceModel/RestServiceConsumerSchemaWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(650);
			Height = System.Web.UI.WebControls.Unit.Pixel(615);
			Scrollable = false;
			ShowStatusBar = false;
			Resizable = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestServiceConsumerSchemaWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="query">The query.</param>
		public RestServiceConsumerSchemaWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}
	}
}
