/*
 * Dialog wizard that picks a table and field as the data source of one row in the opener's
 * parameter grid. The list page picks an existing source, and Next copies that choice into the
 * data-source page. New jumps straight to a page that defines a new source. Finish saves from
 * whichever of those two pages is active, then writes script that updates the row's labels and
 * calls the opener's ChangeDefault before closing. Table name, field name and row position live in
 * view state so they survive postbacks.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using System.Text;
	using System.Web;

	public class MonitoringParameterDataSourceWizard: global::SelleZo.Sequence.Design.Web.UI.SequencePage
	{
		/// <summary>
		/// Indexes into WizardForm.WizardPages; the button and control properties below rely on
		/// this page order.
		/// </summary>
		internal const int FormFieldDataSourceListPageIndex = 0;
		internal const int FormFieldDataSourcePageIndex = 1;
		internal const int FormFieldNewDataSourcePageIndex = 2;

		protected WebControls.ValidationSummary Validationsummary1;
		protected WebControls.WizardForm WizardForm;
		protected WebControls.WizardTemplatedPage FormFieldDataSourceListPage;
		protected WebControls.WizardTemplatedPage FormFieldDataSourcePage;
		protected WebControls.WizardTemplatedPage FormFieldNewDataSourcePage;

		#region Public properties

		public string TableName
		{
			get { return ViewState.Get<string>("TableName"); }
			set { ViewState.Set<string>("TableName", value); }
		}

		public string TableFieldName
		{
			get { return ViewState.Get<string>("TableFieldName"); }
			set { ViewState.Set<string>("TableFieldName", value); }
		}

		/// <summary>
		/// Two-digit text form of ParameterRowNumber + 1, used to build the grid's control ids.
		/// </summary>
		public string ParameterRowIndex
		{
			get { return ViewState.Get<string>("ParameterRowIndex"); }
			set { ViewState.Set<string>("ParameterRowIndex", value); }
		}

		public int ParameterRowNumber
		{
			get { return ViewState.Get<int>("ParameterRowNumber"); }
			set { ViewState.Set<int>("ParameterRowNumber", value); }
		}

		#endregion Public properties

		#region Private properties

		private System.Web.UI.WebControls.Button NewButton
		{
			get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldDataSourceListPageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("New"); }
		}

		private System.Web.UI.WebControls.Button DataSourceFinishButton
		{
			get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldDataSourcePageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("Finish"); }
		}

		private System.Web.UI.WebControls.Button NewDataSourceFinishButton
		{
			get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldNewDataSourcePageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("Finish"); }
		}

		private FormFieldDataSource FormFieldDataSource
		{
			get { return WizardForm.WizardPages[FormFieldDataSourcePageIndex].FindControl<FormFieldDataSource>("FormFieldDataSourceControl"); }
		}

		private FormFieldDataSource FormFieldNewDataSource
		{
			get { return WizardForm.WizardPages[FormFieldNewDataSourcePageIndex].FindControl<FormFieldDataSource>("FormFieldNewDataSourceControl"); }
		}

		private FormFieldDataSourceList FormFieldDataSourceList
		{
			get { return WizardForm.WizardPages[FormFieldDataSourceListPageIndex].FindControl<FormFieldDataSourceList>("FormFieldDataSourceListControl"); }
		}

		#endregion Private properties

		#region Event handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Handlers are wired on every load, postbacks included, so the wizard's button events
			// reach them.
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			WizardForm.BackButtonClick += OnBackButtonClick;
			WizardForm.NextButtonClick += OnNextButtonClick;
			WizardForm.FinishButtonClick += OnFinishButtonClick;

			NewButton.Click += OnNewButton;
			// New skips validation so it can switch pages even when the list page's inputs are not
			// valid.
			NewButton.CausesValidation = false;
			DataSourceFinishButton.OnClientClick = "return OnFinishButtonClick()";
			NewDataSourceFinishButton.OnClientClick = "return OnFinishButtonClick()";

			if (!IsPostBack)
			{
				TableName = Request.QueryString["TableName"];
				TableFieldName = Request.QueryString["FieldName"];
				// Throws when RowNumber is missing or not an integer.
				ParameterRowNumber = int.Parse(Request.QueryString["RowNumber"]);
				// For example RowNumber 0 gives "1", padded below to "01", matching ids like
				// gvParameters_ctl01_lblSource; RowNumber 9 gives "10" unchanged.
				ParameterRowIndex = (ParameterRowNumber + 1).ToString();

				if (ParameterRowIndex.Length < 2)
				{
					ParameterRowIndex = "0" + ParameterRowIndex;
				}

				FormFieldDataSourceList.TableName = TableName;
				FormFieldDataSourceList.TableFieldName = TableFieldName;
			}
		}

		private void OnBackButtonClick(object sender, EventArgs e)
		{
			((WebControls.WizardFormNavigationEventArgs)e).NextPageIndex = FormFieldDataSourceListPageIndex;
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "key", "top.closeDialog(window);", true);
		}

		private void OnNextButtonClick(object sender, WebControls.WizardFormNavigationEventArgs e)
		{
			// A false result cancels navigation and keeps the user on the list page.
			if (!FormFieldDataSourceList.UpdateDataSource())
			{
				e.Cancel = true;
				return;
			}

			// Compares against the stored TableName before it is overwritten just below.
			if (TableName == FormFieldDataSourceList.TableName)
			{
				FormFieldDataSource.TableFieldName = FormFieldDataSourceList.TableFieldName;
			}
			TableName = FormFieldDataSourceList.TableName;
			TableFieldName = FormFieldDataSourceList.TableFieldName;

			FormFieldDataSource.EntityName = FormFieldDataSourceList.EntityName;
			FormFieldDataSource.TableName = TableName;
			FormFieldDataSource.TableAlias = FormFieldDataSourceList.TableAlias;
			FormFieldDataSource.TableId = FormFieldDataSourceList.TableId;
			FormFieldDataSource.TableFieldName = FormFieldDataSourceList.TableFieldName;
		}

		private void OnNewButton(object sender, EventArgs e)
		{
			WizardForm.ActivePageIndex = FormFieldNewDataSourcePageIndex;
		}

		private void OnFinishButtonClick(object sender, EventArgs e)
		{
			try
			{
				// If any other page is active, nothing is saved and the stored names are used as
				// they stand.
				if (WizardForm.ActivePage.Owner.ActivePageIndex == FormFieldDataSourcePageIndex)
				{
					FormFieldDataSource.Save();
					TableName = FormFieldDataSource.TableName;
					TableFieldName = FormFieldDataSource.TableFieldName;
				}
				else if (WizardForm.ActivePage.Owner.ActivePageIndex == FormFieldNewDataSourcePageIndex)
				{
					FormFieldNewDataSource.Save();
					TableName = FormFieldNewDataSource.TableName;
					TableFieldName = FormFieldNewDataSource.TableFieldName;
				}

				var fIndex = TableFieldName.IndexOf("(");
				if (fIndex != -1)
				{
					// Cuts from one character before "(", dropping the space before it: "Amount
					// (money)" has "(" at 7 and becomes "Amount".
					TableFieldName = TableFieldName.Substring(0, fIndex - 1);
				}

				var builder = new StringBuilder();
				builder.Append("var lblSource = window.opener.document.getElementById('gvParameters_ctl" + ParameterRowIndex + "_lblSource');");
				builder.Append("var lblDisplay = window.opener.document.getElementById('gvParameters_ctl" + ParameterRowIndex + "_lblDisplay');");
				builder.Append("var gvParameters = window.opener.document.getElementById('gvParameters');");
				// Labels show at most 10 characters of the table name and 13 of the field name
				// plus "...", while the title attribute keeps the full text.
				builder.Append("lblSource.innerText = '" + HttpUtility.JavaScriptStringEncode(TableName.Length > 10 ? TableName.Substring(0, 10) + "..." : TableName) + "';");
				builder.Append("lblSource.title = '" + HttpUtility.JavaScriptStringEncode(TableName) + "';");
				builder.Append("lblDisplay.innerText = '" + HttpUtility.JavaScriptStringEncode(TableFieldName.Length > 13 ? TableFieldName.Substring(0, 13) + "..." : TableFieldName) + "';");
				builder.Append("lblDisplay.title = '" + HttpUtility.JavaScriptStringEncode(TableFieldName) + "';");
				// ParameterRowNumber indexes the grid's rows directly, and cells 3 and 4 are
				// widened to fit the new labels.
				builder.Append("gvParameters.rows[" + ParameterRowNumber + "].cells[3].width = '110px';");
				builder.Append("gvParameters.rows[" + ParameterRowNumber + "].cells[4].width = '110px';");
				builder.Append("window.opener.ChangeDefault('" + HttpUtility.JavaScriptStringEncode(TableName) + "', '" + HttpUtility.JavaScriptStringEncode(TableFieldName) + "', " + ParameterRowNumber + ");");
                builder.Append("top.closeDialog(window);");

				Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "key", builder.ToString(), true);
			}
			catch (Exception ex)
			{
				// Errors from saving or building the script are shown, and no closing script is
				// registered, so the dialog stays open.
				GetService<IUIService>().ShowError(ex);
			}
		}

		#endregion Event handlers
	}
}
