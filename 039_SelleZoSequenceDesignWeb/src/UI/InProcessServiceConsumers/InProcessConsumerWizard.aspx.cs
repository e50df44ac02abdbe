/*
 * Hosts a wizard page that creates or edits an in-process service consumer definition inside a
 * modal dialog and returns the saved definition's id to the opener. The dialog options are parsed
 * once from the request query. On the first request an existing definition is cloned into the
 * editor, or the editor is flagged as new. The Ok button is enabled only while the editor holds a
 * definition, and both Ok and Cancel answer with a small script page that closes the dialog and
 * ends the response.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers
{
	public class InProcessConsumerWizard : SystemDefinitionObjectWizard
	{
		/// <summary>
		/// Created lazily by the Options property from the request query, and read only through
		/// that property.
		/// </summary>
		InProcessConsumerWizardOptions options;

		protected WizardForm WizardForm;
		protected WizardTemplatedPage InProcessConsumerPage;
		protected UpdateProgress UpdateProgress1;

		WizardTemplatedPage WizardPage
		{
			get
			{
				// Everything looked up through this property, including the editor and the Ok
				// button, comes from whichever wizard page is currently active.
				return (WizardTemplatedPage)WizardForm.ActivePage;
			}
		}

		private InProcessConsumerWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new InProcessConsumerWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		private InProcessConsumerEditor InProcessConsumerEditorControl
		{
			get
			{
				return WizardPage.FindControl<InProcessConsumerEditor>("InProcessConsumerEditor");
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Handlers are attached on every request in OnLoad, before postback events are raised,
			// so button clicks reach them.
			WizardForm.CancelButtonClick += OCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(WizardPage.FindControl<System.Web.UI.WebControls.Button>("Ok"));

			// Loading only on the first request keeps postback edits from being overwritten by the
			// stored definition.
			if (!Page.IsPostBack)
			{
				InProcessConsumerEditor editor = InProcessConsumerEditorControl;

				if (!Options.IsNew)
				{
					InProcessServiceConsumerDefinition definition = InProcessServiceConsumerDefinition
						.GetInProcessServiceConsumer(this, Options.InProcessConsumerDefinitionId);
					if (definition != null)
					{
						// The editor gets a clone, so edits never touch the fetched object. If no
						// definition is found, the editor stays empty and Render disables Ok.
						editor.Definition = (InProcessServiceConsumerDefinition)definition.Clone();
					}
				}
				else
				{
					editor.IsNew = true;
				}
			}

			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Evaluated at render time so the state reflects any definition set or cleared during
			// the postback.
			WizardForm.ActivePage.FindControl<System.Web.UI.WebControls.Button>("Ok").Enabled
				= InProcessConsumerEditorControl.Definition != null;

			base.Render(writer);
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			// When validation fails, the page is left as it is so the validators can show their
			// messages.
			if (!Page.IsValid)
				return;

			try
			{
				InProcessConsumerEditor editor = InProcessConsumerEditorControl;

				editor.Save();

				// Writes a script page that sets window.returnValue to the JS-encoded id and then
				// closes the dialog through top.closeDialog.
				Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				Response.Write("window.returnValue=");
				Response.Write(JsUtil.EncloseJsValueString(editor.Definition.Id.ToString()));
				Response.Write(";\n");
				Response.Write("top.closeDialog(window)\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");
				// Response.End raises ThreadAbortException, which the next catch swallows so the
				// completed response is not reported as an error.
				Response.End();
			}
			catch (System.Threading.ThreadAbortException)
			{
				//Do Nothing            
			}
			catch (Exception x)
			{
				// Any other failure, including one from Save, is shown through the UI service and
				// the dialog stays open.
				this.GetService<IUIService>().ShowError(x);
			}
		}

		private void OCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}
	}

	[Serializable]
	public class InProcessConsumerWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Used by the wizard page to rebuild the options from its own request query.
		/// </summary>
		internal InProcessConsumerWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>
		/// Opener-side constructor that sets the wizard URL and a 560 by 600 pixel dialog without
		/// scrolling or a status bar.
		/// </summary>
		public InProcessConsumerWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/InProcessServiceConsumers/InProcessConsumerWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(560);
			Height = System.Web.UI.WebControls.Unit.Pixel(600);
			Scrollable = false;
			ShowStatusBar = false;
		}
		public const string WebServiceListenerDefinitionIdKey = "inProcessConsumerId";
		public const string IsNewKey = "isNew";

		public Guid InProcessConsumerDefinitionId
		{
			get
			{
				Guid result;
				// A Value that is not a valid Guid, including an empty one, gives Guid.Empty
				// instead of throwing.
				if (SelleZo.Sequence.Utility.GuidUtil.TryParse(Value, out result))
					return result;
				else
					return Guid.Empty;
			}
		}

		public bool IsNew
		{
			get
			{
				// Only the exact text 1 counts as new. Setting false removes the key rather than
				// writing 0.
				return QueryString[IsNewKey] == "1";
			}
			set
			{
				if (value)
					QueryString[IsNewKey] = "1";
				else
					QueryString.Remove(IsNewKey);
			}
		}
	}
}
