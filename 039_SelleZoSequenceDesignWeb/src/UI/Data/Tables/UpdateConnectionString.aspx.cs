/*
 * Shows and saves the edit form for one stored database connection definition, made of a name, a
 * provider and a connection string. The form fields are filled from the definition with the page's
 * Id, and the master page's update button saves the edited values back. The test button tries to
 * open a live connection with the values in the form and reports the result. Labels, titles and
 * client-side script variables are set through base-class overrides.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using System.Data.Common;
using System.Threading;

namespace SelleZo.Sequence.Design.Web.UI.Data.Tables
{
	public class UpdateConnectionString : TableUpdateBasePage
	{
		protected Label lblTableName;
		protected Label lblName;
		protected TextBox txtName;
		protected RequiredFieldValidator NameRequiredFieldValidator;
		protected RegularExpressionValidator NameSpecialCharacter;
		protected Label lblProvider;
		protected TextBox txtProvider;
		protected RequiredFieldValidator ProviderRequiredFieldValidator;
		protected Label lblConnectionString;
		protected TextBox txtConnectionString;
		protected RequiredFieldValidator ConnectionStringRequiredFieldValidator;
		protected Button btnTest;

		protected void Page_Load(object sender, EventArgs e)
		{
			// The handler is attached on every load, postbacks included, because event
			// subscriptions do not carry over between requests. Without it, clicks on the update
			// button would do nothing.
			Master.UpdateButtonClick += new EventHandler<EventArgs>(Master_UpdateButtonClick);
		}

		protected void Master_UpdateButtonClick(object sender, EventArgs e)
		{
			// The validators require all three fields and restrict special characters in the name.
			// Nothing is saved unless all of them pass.
			if (IsValid)
			{
				try
				{

                    // The existing Id is reused, so the stored definition is updated rather than a
                    // new one added.
                    var system = new DbConnectionDefinition(Id, txtName.Text, txtProvider.Text, txtConnectionString.Text);

					AdministrationService.UpdateSystemDefinition( system, TableId);

					// Redirect to the corresponding data view page
					RedirectDataViewPage();
				}
				catch (ThreadAbortException)
				{
					// do nothing on exception 
				}
				catch (Exception ex)
				{
					// The error is logged and also shown to the user; the page stays on the form.
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
					GetService<IUIService>().ShowError(ex.Message);
				}
			}
		}

		protected override void SetLabels()
		{
			lblName.Text = RsFieldLabels.Name;
			lblProvider.Text = RsFieldLabels.Provider;
			lblConnectionString.Text = RsFieldLabels.ConnectionString;
			btnTest.Text = RsButtons.TestConnection;
			NameRequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
			NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
			ProviderRequiredFieldValidator.ErrorMessage = RsAlerts.ProviderEmpty;
			ConnectionStringRequiredFieldValidator.ErrorMessage = RsAlerts.ConnectionStringEmpty;
		}

		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.ConnectionStrings);
		}

		protected override void RegisterJavascriptVariables()
		{
			StringBuilder strScript = new StringBuilder();
			strScript.Append("<script type=\"text/javascript\">\n<!--\n\t");
			// The client IDs are JavaScript-encoded so the generated script string literals stay
			// well formed.
			strScript.AppendFormat("var txtProviderId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(txtProvider.ClientID));
			strScript.AppendFormat("var txtConnectionStringId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(txtConnectionString.ClientID));
			strScript.AppendFormat("var testConnectionSucceeded = \"{0}\";\n\t", AntiXss.JavaScriptEncode(RsAlerts.TestConnectionSucceeded));
			strScript.AppendFormat("var testConnectionFailed = \"{0}\";\n", AntiXss.JavaScriptEncode(RsAlerts.TestConnectionFailed));
			strScript.Append("//-->\n</script>\n");

			// The script block is written straight into the response stream.
			Response.Write(strScript.ToString());
		}

		protected override void LoadData()
		{
            // The definition is looked up by the page's Id.
            var data = DbConnectionDefinition.GetConnection(DefinitionService.DataManager, Id);
			txtName.Text = data.Name;
			txtProvider.Text = data.Provider;
			txtConnectionString.Text = data.ConnectionString;
		}

		protected void btnTest_Click(object sender, EventArgs e)
		{
			try
			{
				// Get the DbProviderFactory for the specified database provider
				using (DbConnection conncection = DbProviderFactories.GetFactory(txtProvider.Text).CreateConnection())
				{
					// Set the connection string
					conncection.ConnectionString = txtConnectionString.Text;

					// Try to open the connection
					conncection.Open();
				}

				// Reaching this line means Open succeeded. The connection has already been
				// disposed by the using block.
				GetService<IUIService>().ShowMessage("Test connection succeeded!");
			}
			catch (Exception exception)
			{
				// Errors land here, including an unknown provider invariant name raised by
				// GetFactory.
				GetService<IUIService>().ShowError("Test connection failed!\n" + exception.Message);
			}
		}

		public new TableUpdatePage Master
		{
			// The cast throws if the page is hosted under a different master type.
			get { return (TableUpdatePage)base.Master; }
		}
	}
}
