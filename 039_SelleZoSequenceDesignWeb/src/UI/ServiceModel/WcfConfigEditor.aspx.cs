/*
 * Runs a modal dialog, open only to logged-in users, in which the user edits WCF client
 * configuration XML and returns it to the caller. On the first request the text box is sized,
 * titled and filled from the query options. An incoming value is reindented through FormatXml, and
 * an empty one is replaced by a skeleton configuration with empty client and bindings sections. OK
 * re-parses non-empty text and keeps the dialog open if parsing fails; otherwise it returns the
 * reformatted XML through window.returnValue. Cancel closes without a value.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using System.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Provides WCF configuration editor.
	/// </summary>
	public class WcfConfigEditor : SequencePage
	{
		/// <summary>
		/// The wizard form.
		/// </summary>
		protected WizardForm WizardForm;

		/// <summary>
		/// The client configuration page.
		/// </summary>
		protected WizardTemplatedPage WcfClientConfigPage;

		#region Options
		private WcfConfigEditorOptions options;
		private WcfConfigEditorOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new WcfConfigEditorOptions(this, Request.Url.Query);
				}
				return options;
			}
		}
		#endregion

		#region Controls
		private WizardTemplatedPage WizardPage
		{
			// Cast of the active page, so the text box lookup depends on the active page being a
			// WizardTemplatedPage.
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		/// <summary>
		/// Gets the client config content text box.
		/// </summary>
		/// <value>The client config content text box.</value>
		protected System.Web.UI.WebControls.TextBox ClientConfigContentTextBox
		{
			get
			{
				return WizardPage.FindControl<System.Web.UI.WebControls.TextBox>("ClientConfigContentTextBox");
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Raises the <see cref="E:Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Handlers are reattached on every load so postback clicks reach them.
			WizardForm.CancelButtonClick += new EventHandler(OCancelButtonClick);
			WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// This first use of Options builds the cached instance, which the PageTitle check
				// below relies on because it reads the options field directly; a Columns of 0,
				// meaning the key is absent, keeps the text box's own width.
				if (Options.Columns > 0)
				{
					ClientConfigContentTextBox.Columns = Options.Columns;
				}
				
				if (!string.IsNullOrEmpty(options.PageTitle))
				{
					// The title comes from the query string, so it is HTML-encoded before being
					// used for both the wizard page and the browser title.
					string htmlEncode = HttpUtility.HtmlEncode(options.PageTitle);
					WizardForm.ActivePage.Title = htmlEncode;
					this.Page.Title = htmlEncode;
				}

				if (!string.IsNullOrEmpty(Options.Value))
				{
					string formattedXml;
					// The result flag is ignored: if the incoming XML does not parse, the error is
					// shown and the text box gets the original text unchanged.
					FormatXml(Options.Value, out formattedXml);
					ClientConfigContentTextBox.Text = formattedXml;
				}
				else
				{
					ClientConfigContentTextBox.Text =
						"<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
						"<configuration>\r\n" +
						"    <system.serviceModel>\r\n" +
						"        <client>\r\n" +
						"        </client>\r\n" +
						"        <bindings>\r\n" +
						"        </bindings>\r\n" +
						"    </system.serviceModel>\r\n" +
						"</configuration>";
				}
			}
			base.OnPreRender(e);
		}
		#endregion
		
		#region Security
		/// <summary>
		/// Determines whether [is access allowed].
		/// </summary>
		/// <returns><c>true</c> if [is access allowed]; otherwise, <c>false</c>.</returns>
		protected override bool IsAccessAllowed()
		{
			// Any logged-in user may open the editor; no further permission is checked here.
			return IsLoggedIn();
		}
		#endregion

		#region Methods
		private bool FormatXml(string xml, out string formattedXml)
		{
			try
			{
				XDocument document = null;
				// The text is parsed through the shared CreateSafeXmlReader and written back with
				// SaveOptions.None, which indents the output and leaves out the XML declaration;
				// for example a one-line <a><b/></a> comes back with <b /> on its own indented
				// line.
				using (XmlReader xmlReader = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(new StringReader(xml)))
				{
					document = XDocument.Load(xmlReader);
				}
				formattedXml = document.ToString(SaveOptions.None);
				return true;
			}
			catch (Exception exc)
			{
				// On any parse error the message is shown, formattedXml falls back to the input
				// and false is returned, so each caller decides whether to stop.
				this.GetService<IUIService>().ShowError(exc.Message);
			}
			formattedXml = xml;
			return false;
		}
		#endregion

		#region Event Handlers
		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}
			string xml = this.ClientConfigContentTextBox.Text;
			string formattedXml;
			// Empty text skips parsing and is returned as an empty value; non-empty text that
			// fails to parse ends the handler with the dialog still open and the error shown.
			if (!string.IsNullOrEmpty(xml))
			{
				if (!FormatXml(this.ClientConfigContentTextBox.Text, out formattedXml))
				{
					return;
				}
			}
			else
			{
				formattedXml = xml;
			}

			try
			{
				this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				this.Response.Write("window.returnValue=");
				this.Response.Write(JsUtil.EncloseJsValueString(formattedXml));
				this.Response.Write(";\n");
				this.Response.Write("top.closeDialog(window)\n");
				this.Response.Write("\n//-->\n</script></head><body></body></html>");
				// Response.End aborts with ThreadAbortException, which the empty catch swallows so
				// only other failures are reported.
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

		private void OCancelButtonClick(object sender, EventArgs e)
		{
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			this.Response.End();
		}
		#endregion
	}

	/// <summary>
	/// Provides Wizard options for <see cref="WcfConfigEditor"/> page.
	/// </summary>
	public class WcfConfigEditorOptions : ShowModalDialogOptions
	{
		internal const string ColumnsKey = "columns";
		internal const string PageTitleKey = "PageTitle";

		internal WcfConfigEditorOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WcfConfigEditorOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public WcfConfigEditorOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/ServiceModel/WcfConfigEditor.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(560);
			Height = System.Web.UI.WebControls.Unit.Pixel(500);
			Scrollable = false;
			ShowStatusBar = false;
			Resizable = true;
		}

		/// <summary>
		/// Gets or sets the columns.
		/// </summary>
		/// <value>The columns.</value>
		public int Columns
		{
			get
			{
				if (QueryString[ColumnsKey] != null)
				{
					// Parsed on each read, so columns=80 gives 80; a value that is not an integer
					// makes Int32.Parse throw.
					return Int32.Parse(QueryString[ColumnsKey]);
				}
				return 0;
			}
			set
			{
				// Zero or negative removes the key, so the getter then reports 0 and the page
				// keeps its default width.
				if (value <= 0)
				{
					QueryString.Remove(ColumnsKey);
				}
				else
				{
					QueryString[ColumnsKey] = value.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets the page title.
		/// </summary>
		/// <value>The page title.</value>
		public string PageTitle
		{
			get
			{
				return QueryString[PageTitleKey];
			}
			set
			{
				// Null or empty removes the key, so the page leaves its titles unchanged.
				if (string.IsNullOrEmpty(value))
				{
					QueryString.Remove(PageTitleKey);
				}
				else
				{
					QueryString[PageTitleKey] = value;
				}
			}
		}
	}
}
