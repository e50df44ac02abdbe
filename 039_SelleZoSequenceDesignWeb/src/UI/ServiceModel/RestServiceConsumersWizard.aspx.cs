/*
 * Shows a list of REST service consumer definitions in a modal dialog and returns the name of the
 * one the user picks. A name passed in through the query preselects an entry on the first request.
 * OK writes the selected name into window.returnValue and closes, and Cancel just closes. Both the
 * Ok button and the consumers list are found through the wizard's currently active page.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Provides a wizard for selecting a REST service consumer.
	/// </summary>
	public class RestServiceConsumersWizard : SystemDefinitionObjectWizard
	{
		/// <summary>
		/// The validation summary.
		/// </summary>
		protected ValidationSummary ValidationSummary1;

		/// <summary>
		/// The wizard form.
		/// </summary>
		protected WizardForm WizardForm;

		/// <summary>
		/// The consumers page.
		/// </summary>
		protected WizardTemplatedPage WcfConsumersPage;

		#region Controls
		private WizardTemplatedPage WizardPage
		{
			// Cast to WizardTemplatedPage, so the active page must be of that type or reading this
			// throws.
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		/// <summary>
		/// Gets the consumers list.
		/// </summary>
		/// <value>The consumers list.</value>
		private RestConsumersList ConsumersList { get { return WizardPage.FindControl<RestConsumersList>("RestConsumersList"); } }
		#endregion

		#region Options
		private RestServiceConsumersWizardOptions options;
		/// <summary>
		/// Created on first access from the request query and reused afterwards.
		/// </summary>
		private RestServiceConsumersWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new RestServiceConsumersWizardOptions(this, Request.Url.Query);
				}
				return options;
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
			// Attached during child control creation so postback clicks find their handlers.
			WizardForm.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
			WizardForm.CancelButtonClick += new EventHandler(OnWizardFormCancelButtonClick);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// The Ok button is looked up on the active page and registered on every render,
			// postbacks included.
			this.RegisterControlOnClient(WizardPage.FindControl<System.Web.UI.WebControls.Button>("Ok"));
			// Preselection happens only on the first request and only for a non-empty name, so a
			// choice the user makes is not reset by later postbacks.
			if (!IsPostBack && !string.IsNullOrEmpty(Options.Value))
			{
				ConsumersList.SelectedDefinitionName = Options.Value;
			}
			// Called last here, after the list selection has been set.
			base.OnPreRender(e);
		}

		/// <summary>
		/// Called when [wizard form cancel button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnWizardFormCancelButtonClick(Object sender, EventArgs e)
		{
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
			this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			this.Response.Write("window.returnValue=");
			// The selected name is escaped by JsUtil into a JavaScript string literal and returned
			// without any page validation check.
			this.Response.Write(JsUtil.EncloseJsValueString(ConsumersList.SelectedDefinitionName));
			this.Response.Write(";\n");
			this.Response.Write("top.closeDialog(window)\n");
			this.Response.Write("\n//-->\n</script></head><body></body></html>");
			this.Response.End();
		}
		#endregion
	}

	[Serializable]
	public class RestServiceConsumersWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Rebuilds options from a query inside the dialog; the public constructor below is the one
		/// callers use to open it, and it also sets CancelPostBack.
		/// </summary>
		internal RestServiceConsumersWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestServiceConsumersWizardOptions" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public RestServiceConsumersWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/ServiceModel/RestServiceConsumersWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(650);
			Height = System.Web.UI.WebControls.Unit.Pixel(540);
			Scrollable = false;
			ShowStatusBar = false;
			CancelPostBack = true;
		}
	}
}
