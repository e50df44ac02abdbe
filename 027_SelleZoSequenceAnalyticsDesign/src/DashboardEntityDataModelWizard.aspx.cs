using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// wizard for configure the entity data model
	/// </summary>
	public class DashboardEntityDataModelWizard : DataModelBasePage
	{

		#region Protected Fields

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DataSourcesListPage;
		protected System.Web.UI.UpdateProgress UpdateProgress1;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;

		#endregion

		#region Protected Methods

		/// <summary>
		/// gets the DataSourcesList.
		/// </summary>
		/// <value>
		/// The DataSourcesList.
		/// </value>
		private DataSourcesList DataSourcesList
		{
			// The list lives on the first wizard page under the ID DataSourcesListControl;
			// renaming either breaks this lookup.
			get { return WizardForm.WizardPages[0].FindControl<DataSourcesList>("DataSourcesListControl"); }
		}


		/// <summary>
		/// Fires when [init].
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Set during init, before load, so only set-kind entity queries are offered.
			DataSourcesList.AllowedEntityQueryTypeKind = SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.EntityQueryAllowedTypeKind.All;
		}

		/// <summary>
		/// Fires when [load].
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnLoad(EventArgs e)
		{
			//for first request, load the data model from the parameter value
			if (!IsPostBack)
			{
				// On the first request the model is read from the query string the opener built.
				// Postbacks skip this and keep DataModel as it stands.
				DashboardEntityDataModelOpenWindowOptions openOptions =
					new DashboardEntityDataModelOpenWindowOptions(this, Request.Url.Query);
				DataModel = (EntityDataModel)openOptions.Object;
			}

			// Assigned on every request, postbacks included.
			DataSourcesList.DataModel = DataModel;
			DataSourcesList.EntityModelFactory = EntityModelFactory;

			//wire events
			WizardForm.CancelButtonClick += OnWizardFormCancelButtonClick;
			WizardForm.OkButtonClick += OnWizardFormOkButtonClick;
		}

		/// <summary>
		/// Fires when [query selected validator server validate].
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="args">The <see cref="System.Web.UI.WebControls.ServerValidateEventArgs"/> instance containing the event data.</param>
		protected void OnQuerySelectedValidatorServerValidate( object source, ServerValidateEventArgs args)
		{
			// Valid only when a query is selected.
			args.IsValid = !string.IsNullOrEmpty(DataSourcesList.SelectedQueryName);
		}

		/// <summary>
		/// Fires when [wizard form cancel button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnWizardFormCancelButtonClick(object sender, EventArgs e)
		{
			// Clears the selection, then writes a bare page whose script closes the dialog.
			// Response.End stops the rest of the page from rendering.
			DataSourcesList.SelectedQueryName = string.Empty;
			Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
			Response.Write(@"top.closeDialog(window)" + "\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		/// <summary>
		/// Fires when [wizard form ok button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnWizardFormOkButtonClick(object sender, EventArgs e)
		{
			// While validation fails nothing is written and the dialog stays open.
			if (!Page.IsValid)
				return;

			string selectedFunctionName = DataSourcesList.SelectedQueryName;
			DataSourcesList.SelectedQueryName = string.Empty;

			Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
			// The dialog returns a two-item array of JS-encoded strings: the selected query name,
			// then the serialized data model.
			Response.Write(@"window.returnValue=[");
			Response.Write(JsUtil.EncloseJsValueString(selectedFunctionName) + ",");
			Response.Write(JsUtil.EncloseJsValueString(DataModelString));
			Response.Write("];\n");
			Response.Write(@"top.closeDialog(window)" + "\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		#endregion





	}
}
