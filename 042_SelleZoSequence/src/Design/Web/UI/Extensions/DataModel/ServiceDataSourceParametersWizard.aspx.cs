/*
 * Hosts the parameters editor in a modal wizard dialog. On the first request it reads options from
 * the query string, deserializes the data model and passes the query name and the new flag to the
 * editor. When the page is valid, OK saves the editor into the model and closes the dialog,
 * returning the serialized model through a client script. Cancel closes the dialog without a
 * value.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	using System;
	using System.Web.UI;

	using SelleZo.Sequence.Web.UI.Extensions;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Web.Utility;

	public class ServiceDataSourceParametersWizard : DataModelBasePage
	{
		protected ValidationSummary ValidationSummary;
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ServiceQueryParametersPage;
		protected UpdateProgress UpdateProgress1;

		private ServiceDataSourceParametersEditor ParametersEditor
		{
			get
			{
				// Only the first wizard page is searched, so the editor must sit there with ID
				// ParametersEditor.
				return this.WizardForm.WizardPages[0].FindControl<ServiceDataSourceParametersEditor>("ParametersEditor");
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!this.IsPostBack)
			{
				var options = new ServiceDataSourceParametersWizardModalDialogOptions(this, this.Request.Url.Query);
				this.DataModel = Utils.DataModelDeserializer(options.Object);
				this.ParametersEditor.QueryName = options.QueryName;
				this.ParametersEditor.IsNew = options.IsNew;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Attached in CreateChildControls so the handlers exist on every request before
			// postback events are raised.
			this.WizardForm.CancelButtonClick += new EventHandler(this.OnWizardFormCancelButtonClick);
			this.WizardForm.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
		}

		#region Event Handlers

		private void OnWizardFormOkButtonClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				this.ParametersEditor.Save();
				ClientScript.RegisterClientScriptBlock(typeof(Page), "close",
								String.Format("window.returnValue = {0}; top.closeDialog(window);", this.DataModelString.EncloseJsValueString()), true);
			}
		}

		private void OnWizardFormCancelButtonClick(object sender, EventArgs e)
		{
			ClientScript.RegisterClientScriptBlock(typeof(Page), "close", "top.closeDialog(window);", true);
		}
		#endregion
	}
}
