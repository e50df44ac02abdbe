/*
 * Shows a modal dialog in which the user picks one service consumer from a WcfConsumersList. When
 * the dialog is opened with a value in its query string, that consumer is preselected on the first
 * request. Ok returns the selected definition's name to the opener through window.returnValue and
 * closes the dialog, while Cancel only closes it. WcfConsumersWizardOptions supplies the page URL
 * and size used to open the dialog.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.ServiceConsumers;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	public class WcfConsumersWizard : SystemDefinitionObjectWizard
	{
		private WcfConsumersWizardOptions options;

		protected WizardForm WizardForm;
		protected WizardTemplatedPage WcfConsumersPage;

		/// <summary>
		/// Gets the wizard page.
		/// </summary>
		private WizardTemplatedPage WizardPage
		{
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		/// <summary>
		/// Gets the web service servers list.
		/// </summary>
		private WcfConsumersList ConsumersList
		{
			get { return WizardPage.FindControl<WcfConsumersList>("WcfConsumersList"); }
		}

		private WcfConsumersWizardOptions Options
		{
			get
			{
				if(options == null)
				{
					options = new WcfConsumersWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		#region Event Handling Methods

		/// <summary>
		/// Raises the CreateChildControls event.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Wired in CreateChildControls so the handlers are attached before the wizard form
			// raises its button events.
			WizardForm.OkButtonClick += OnOkButtonClick;
			WizardForm.CancelButtonClick += OnCancelButtonClick;
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(WizardPage.FindControl<Button>("Ok"));

			// Preselection happens only on the first request; on later postbacks the list keeps
			// the user's choice.
			if (!Page.IsPostBack)
			{
				WcfConsumersWizardOptions options = new WcfConsumersWizardOptions(this, Request.Url.Query);
				
				if (!string.IsNullOrEmpty(Options.Value))
				{
					ConsumersList.SelectedDefinitionName = options.Value;
				}
			}

			base.OnPreRender(e);
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=");
			// Returns the consumer's name rather than its id, enclosed as a script string literal.
			Response.Write(JsUtil.EncloseJsValueString(ConsumersList.SelectedDefinitionName));
			Response.Write(";\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Ends the response here so the dialog receives only this script.
			Response.End();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		#endregion
	}

	[Serializable]
	public class WcfConsumersWizardOptions : ShowModalDialogOptions
	{
		internal WcfConsumersWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WcfConsumersWizardOptions"/> class.
		/// </summary>
		public WcfConsumersWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/ServiceModel/WcfConsumersWizard.aspx";
			Width = Unit.Pixel(650);
			Height = Unit.Pixel(540);
			Scrollable = false;
			ShowStatusBar = false;
			ShowStatusBar = false;
			// Unlike WcfConsumerWizardOptions, these options set CancelPostBack from the
			// constructor.
			CancelPostBack = true;
		}
	}
}
