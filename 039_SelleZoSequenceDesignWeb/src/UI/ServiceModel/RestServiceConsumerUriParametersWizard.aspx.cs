/*
 * Hosts the URI parameters editor in a modal dialog and carries its name-to-type map in and out as
 * a string. On the first request the map arrives in the options value, is deserialized with
 * LosFormatter and handed to the editor. On OK the editor saves its rows back into the map. The
 * map is then serialized with the same formatter settings and returned through window.returnValue
 * before the dialog closes. Cancel closes without returning anything.
 */
using System;
using System.IO;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Provides a wizard for editing the URI parameters of a REST service consumer.
	/// </summary>
	public class RestServiceConsumerUriParametersWizard : SystemDefinitionObjectWizard
	{
		/// <summary>
		/// Gets the wizard form.
		/// </summary>
		/// <value>The wizard form.</value>
		protected WizardForm WizardForm;

		/// <summary>
		/// Gets the schema page.
		/// </summary>
		/// <value>The schema page.</value>
		protected WizardTemplatedPage SchemaPage;

		#region Controls
		private RestServiceConsumerUriParametersEditor Editor
		{
			get 
			{ 
				// Looks the editor up on the first wizard page each time it is read rather than
				// caching it.
				return WizardForm.WizardPages[0].FindControl<RestServiceConsumerUriParametersEditor>("UriParametersEditor"); 
			}
		}
		#endregion


		#region Events
		/// <summary>
		/// Creates the child controls and attaches the wizard form handlers.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// Wired in CreateChildControls so the handlers exist on every request before postback
			// events are raised.
			WizardForm.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
			WizardForm.CancelButtonClick += new EventHandler(OnWizardFormCancelButtonClick);
		}

		/// <summary>
		/// Raises the <see cref="E:Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			// Only the first request loads the incoming map; on postbacks the editor keeps the map
			// in its own view state, and an empty value leaves the editor's map unset.
			if (!IsPostBack)
			{
				RestServiceConsumerUriParametersWizardOptions options = new RestServiceConsumerUriParametersWizardOptions(this, Request.Url.Query);
				if (!string.IsNullOrEmpty(options.Value))
				{
					// The formatter uses MAC checking with the wizard type's full name as key
					// modifier; the OK handler builds it with the same two arguments, and a
					// mismatch would make deserializing a value this page produced fail.
					LosFormatter formatter = new LosFormatter(true, typeof(RestServiceConsumerUriParametersWizard).FullName);
					Editor.UriParameters = (System.Collections.Generic.Dictionary<string, string>)formatter.Deserialize(options.Value);
				}
			}
		}
		#endregion

		private void OnWizardFormCancelButtonClick(Object sender, EventArgs e)
		{
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			this.Response.End();
		}

		private void OnWizardFormOkButtonClick(Object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			try
			{
				// Save must run first so the serialized map reflects the grid rows as edited
				// rather than what was loaded.
				Editor.Save();
				string settings;
				using (StringWriter writer = new StringWriter())
				{
					LosFormatter formatter = new LosFormatter(true, typeof(RestServiceConsumerUriParametersWizard).FullName);
					formatter.Serialize(writer, Editor.UriParameters);
					settings = writer.ToString();
				}

				this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				this.Response.Write("window.returnValue=");
				this.Response.Write(JsUtil.EncloseJsValueString(settings));
				this.Response.Write(";\n");
				this.Response.Write("top.closeDialog(window)\n");
				this.Response.Write("\n//-->\n</script></head><body></body></html>");
				// Response.End aborts the thread; that abort is caught and ignored below so only
				// other failures are shown as errors.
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
	}

	/// <summary>
	/// Provides options for <see cref="RestServiceConsumerUriParametersWizard"/>.
	/// </summary>
	internal class RestServiceConsumerUriParametersWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestServiceConsumerUriParametersWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		internal RestServiceConsumerUriParametersWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			// Used by callers to open the dialog at this URL and size; unlike the schema wizard
			// options it leaves Resizable at its default.
			Url = "~/Web/UI/ServiceModel/RestServiceConsumerUriParametersWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(650);
			Height = System.Web.UI.WebControls.Unit.Pixel(615);
			Scrollable = false;
			ShowStatusBar = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestServiceConsumerUriParametersWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="query">The query.</param>
		public RestServiceConsumerUriParametersWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}
	}
}
