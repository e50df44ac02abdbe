/*
 * A page adds one connection-string record to a table. On the first request it fills labels,
 * validator messages and the heading from resources. On every request it subscribes to the master
 * page's add button. That handler builds a DbConnectionDefinition from the name, provider and
 * connection-string boxes, stores it under TableId and redirects to the data view. The test button
 * opens a real connection with the entered provider and string, and reports the outcome.
 * RegisterJavascriptVariables writes the two text boxes' client IDs and the two test-result
 * messages into the response as script variables.
 */
using System;
using System.Xml.Serialization;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Tables;
using System.Data.Common;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web.Security;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

namespace SelleZo.Sequence.Design.Web.UI.Data.Tables
{
	// Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
	using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

	public class AddConnectionString : TableAddBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;
		protected System.Web.UI.WebControls.RegularExpressionValidator NameSpecialCharacter;
		protected System.Web.UI.WebControls.Label lblProvider;
		protected System.Web.UI.WebControls.TextBox txtProvider;
		protected System.Web.UI.WebControls.RequiredFieldValidator ProviderRequiredFieldValidator;
		protected System.Web.UI.WebControls.Label lblConnectionString;
		protected System.Web.UI.WebControls.TextBox txtConnectionString;
		protected System.Web.UI.WebControls.RequiredFieldValidator ConnectionStringRequiredFieldValidator;
		protected System.Web.UI.WebControls.Button btnTest;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Resource texts are set only on the first request, so postbacks depend on the
			// controls keeping their values between requests.
			if (IsPostBack == false)
			{
				SetLabels();
				SetTitles();
			}

			// The handler is attached on every load, postbacks included, because event
			// subscriptions are not carried between requests; without this the add button's click
			// would never reach Master_AddButtonClick.
			Master.AddButtonClick += Master_AddButtonClick;
		}


		protected override void SetLabels()
		{
			lblName.Text = Resources.RsFieldLabels.Name;
			lblProvider.Text = Resources.RsFieldLabels.Provider;
			lblConnectionString.Text = Resources.RsFieldLabels.ConnectionString;

			btnTest.Text = Resources.RsButtons.TestConnection;

			NameRequiredFieldValidator.ErrorMessage = Resources.RsAlerts.NameEmpty;
			NameSpecialCharacter.ErrorMessage = Resources.RsAlerts.NameSpecialCharacter2;

			ProviderRequiredFieldValidator.ErrorMessage = Resources.RsAlerts.ProviderEmpty;

			ConnectionStringRequiredFieldValidator.ErrorMessage = Resources.RsAlerts.ConnectionStringEmpty;
		}

		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.AddRecordTo, Resources.RsTableNames.ConnectionStrings);
		}


		protected override void RegisterJavascriptVariables()
		{
			var registerJavascriptVariables = new System.Text.StringBuilder();

			registerJavascriptVariables.Append("<script type=\"text/javascript\">\n<!--\n\t");

			// Each value is encoded before it goes inside a double-quoted JavaScript string
			// literal, so quotes or control characters in an ID or resource text cannot end the
			// literal.
			registerJavascriptVariables.AppendFormat("var txtProviderId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(txtProvider.ClientID, false));
			registerJavascriptVariables.AppendFormat("var txtConnectionStringId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(txtConnectionString.ClientID, false));

			registerJavascriptVariables.AppendFormat("var testConnectionSucceeded = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.TestConnectionSucceeded, false));
			registerJavascriptVariables.AppendFormat("var testConnectionFailed = \"{0}\";\n", AntiXss.JavaScriptEncode(Resources.RsAlerts.TestConnectionFailed, false));

			registerJavascriptVariables.Append("//-->\n</script>\n");

			Response.Write(registerJavascriptVariables.ToString());
		}


		protected void Master_AddButtonClick(object sender, EventArgs e)
		{
			// IsValid reflects the required-field and special-character validators, so missing or
			// invalid input adds nothing.
			if (IsValid)
			{
				try
				{
					var connectionString = new DbConnectionDefinition(txtName.Text, txtProvider.Text, txtConnectionString.Text);
					AdministrationService.AddSystemDefinition(connectionString, TableId);

					// A ThreadAbortException from this block is swallowed by the first catch, so
					// it is neither logged nor shown as an error.
					RedirectDataViewPage();
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception exp)
				{
					// Other failures are logged and shown, and the user stays on the form.
					DiagnosticUtility.EventLog.LogError(exp.Message, exp);
					this.GetService<IUIService>().ShowError(exp.Message);
				}
			}
		}

		protected void btnTest_Click(object sender, EventArgs e)
		{
			try
			{
				// GetFactory throws when the provider text is not a registered invariant name, and
				// that error is shown by the catch below; the using block disposes the connection
				// right after Open, so the test holds no connection.
				using (var conn = DbProviderFactories.GetFactory(txtProvider.Text).CreateConnection())
				{
					conn.ConnectionString = txtConnectionString.Text;
					conn.Open();
				}

				this.GetService<IUIService>().ShowMessage("Test connection succeeded!");
			}
			catch (Exception ex)
			{
				this.GetService<IUIService>().ShowError("Test connection failed!\n" + ex.Message);
			}
		}


		/// <summary>
		/// Hides the base Master with a cast, so this throws InvalidCastException if the page's
		/// master is not a TableAddPage.
		/// </summary>
		public new TableAddPage Master
		{
			get { return (TableAddPage)base.Master; }
		}
	}
}
