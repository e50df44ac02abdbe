/*
 * Hosts a modal wizard dialog that edits an SAP consumer definition, either a copy of an existing
 * one named in the query string or a new one. On the first request OnPreRender fills the editor
 * control found on the active wizard page. OK saves through that editor, then writes a script that
 * sets window.returnValue to the definition id and closes the window. Cancel only closes it.
 * SAPConsumerWizardOptions reads the id and the isNew flag from the query, and its owner-only
 * constructor sets the dialog's URL and its 800 by 600 size.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Web.Extensions;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
	public class SAPConsumerWizard : SequencePage
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage SAPConsumerPage;

		WizardTemplatedPage WizardPage
		{
			// The cast throws if the active page is not a WizardTemplatedPage.
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		#region Options

		SAPConsumerWizardOptions options;

		SAPConsumerWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					// Built lazily, so the query string is parsed at most once per request.
					options = new SAPConsumerWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		#endregion

		SAPConsumerEditor ConsumerEditorControl
		{
			get { return WizardPage.FindControl<SAPConsumerEditor>("SAPConsumerEditor"); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			WizardForm.CancelButtonClick += OCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The editor is filled only on the first request, so this method leaves postback
			// values alone.
			if (!Page.IsPostBack)
			{
				var editor = ConsumerEditorControl;

				if (!Options.IsNew)
				{
					// Create a copy of the consumer definition

					var definition = SAPConsumerDefinition.GetConsumer(this, Options.ConsumerDefinitionId);

					// If no definition matches the id, the editor is left without one.
					if (definition != null)
					{
						editor.Definition = (SAPConsumerDefinition)definition.Clone();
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
			base.Render(writer);
		}

		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
			// When validation fails, the method returns and the dialog stays open.
			if (!Page.IsValid)
			{
				return;
			}

			try
			{
				var editor = ConsumerEditorControl;

				editor.Save();

				Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				Response.Write("window.returnValue=");
				// The id is written as a quoted script string.
				Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(editor.Definition.Id.ToString()));
				Response.Write(";\n");
				Response.Write("window.close()\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");

				// Response.End raises ThreadAbortException, which the next catch ignores so it is
				// not shown as an error.
				Response.End();
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Allow response.End exception to flow on
			}
			catch (Exception ex)
			{
				// Any other failure, including one from Save, is shown to the user and the dialog
				// stays open.
				GetService<IUIService>().ShowError(ex);
			}
		}

		private void OCancelButtonClick(object sender, System.EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.close()\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");

			Response.End();
		}
	}

	internal class SAPConsumerWizardOptions : ShowModalDialogOptions
	{
		internal const string IsNewKey = "isNew";

		internal SAPConsumerWizardOptions(Control owner, string query)
			: base(owner, query)
		{
		}

		internal SAPConsumerWizardOptions(Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/SAP/SAPConsumerWizard.aspx";
			Width = Unit.Pixel(800);
			Height = Unit.Pixel(600);

			Scrollable = false;
			ShowStatusBar = false;
		}

		/// <summary>
		/// Gets consumer definition id, if Value is specified
		/// </summary>
		internal Guid ConsumerDefinitionId
		{
			get
			{
				// The parse result is ignored, so a missing or non-Guid Value yields whatever id
				// TryParse outputs.
				GuidUtil.TryParse(Value, out Guid id);

				return id;
			}
		}

		internal bool IsNew
		{
			get
			{
				// Only the exact value "1" counts as new; setting false removes the key instead of
				// writing another value.
				return QueryString[IsNewKey] == "1";
			}

			set
			{
				if (value)
				{
					QueryString[IsNewKey] = "1";
				}
				else
				{
					QueryString.Remove(IsNewKey);
				}
			}
		}
	} // class
}
