/*
 * Hosts WsConsumersList inside a modal wizard dialog. On the first request the Value in the
 * query-string options preselects a definition by name. OK answers with a small HTML page that
 * sets window.returnValue to the selected name and calls top.closeDialog. Cancel closes the dialog
 * without a value. WsConsumersWizardOptions holds the dialog's URL, size and display flags.
 */
namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using SelleZo.Sequence.Web.Utility;

	public class WsConsumersWizard : SystemDefinitionObjectWizard
	{
		private WsConsumersWizardOptions options;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WsConsumersPage;

		private SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardPage
		{
			get { return (SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage)WizardForm.ActivePage; }
		}
		private WsConsumersList WsConsumersList
		{
			get { return WizardPage.FindControl<WsConsumersList>("WsConsumersList"); }
		}
		/// <summary>
		/// Parsed from the request's query string on first use and cached for the rest of the
		/// request.
		/// </summary>
		private WsConsumersWizardOptions Options
		{
			get 
			{
				if (options == null)
				{
					options = new WsConsumersWizardOptions(this, this.Request.Url.Query);
				}
				return options; 
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			WizardForm.OkButtonClick += OnOkButtonClick;
			WizardForm.CancelButtonClick += OnCancelButtonClick;
		}
		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(WizardPage.FindControl<Button>("Ok"));

			// Preselection happens only on the initial request, so the user's later choices are
			// not overwritten on postback.
			if (!Page.IsPostBack)
			{
				WsConsumersWizardOptions options = new WsConsumersWizardOptions(this, this.Request.Url.Query);
				if (!string.IsNullOrEmpty(Options.Value))
				{
					WsConsumersList.SelectedDefinitionName = options.Value;
				}
			}

			base.OnPreRender(e);
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			// Generate a script which will set the ReturnValue
			// propert of the parent window.
			Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");

			Response.Write("window.returnValue=");
			// The selected name is written through JsUtil.EncloseJsValueString before it is
			// embedded in the script.
			Response.Write(JsUtil.EncloseJsValueString(WsConsumersList.SelectedDefinitionName));
			Response.Write(";\n");

			Response.Write("top.closeDialog(window)\n");

			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Ends the response here, so the script page is the whole output and the wizard markup
			// is not rendered.
			Response.End();
		}
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");

			Response.Write("top.closeDialog(window)\n");

			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}
	}

	[Serializable]
	public class WsConsumersWizardOptions: ShowModalDialogOptions
	{
		/// <summary>
		/// Rebuilds options from a query string, as the wizard page does with its own request URL.
		/// </summary>
		internal WsConsumersWizardOptions(Control owner, string query): base(owner, query)
		{
		}
		/// <summary>
		/// Default dialog settings: the wizard page, 650 by 540 pixels, no scrolling or status bar,
		/// with CancelPostBack set.
		/// </summary>
		public WsConsumersWizardOptions(Control owner): base(owner)
		{
			Url = "~/Web/UI/Web/Services/WsConsumersWizard.aspx";
			Width = Unit.Pixel(650);
			Height = Unit.Pixel(540);
			Scrollable = false;
			ShowStatusBar = false;
			ShowStatusBar = false;
			CancelPostBack = true;
		}
	}
}
