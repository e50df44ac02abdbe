/*
 * Shows a form for adding a database connection record made of a name, a provider invariant name
 * and a connection string, and lets the user try the connection before saving. On the first
 * request the labels and title are filled from resources, and on every request the page hooks the
 * master page's add button. An add click checks that no field is blank, builds a
 * DbConnectionDefinition and passes it to the administration service for the current TableId, then
 * goes to the data view page. The test button only opens and closes a connection and stores
 * nothing.
 */
using SelleZo.Sequence.Studio.BasePages;
using System;
using System.Data.Common;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Data;
using System.Web.UI.WebControls;
using System.Text;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AddConnectionString : TableAddBasePage
    {
        protected Label lblTableName;
        protected Label lblName;
        protected TextBox txtName;
        protected Label lblReq1;
        protected Label lblProvider;
        protected TextBox txtProvider;
        protected Label lblReq2;
        protected Label lblConnectionString;
        protected TextBox txtConnectionString;
        protected Label lblReq3;
        protected Button btnTest;

        /// <summary>
        /// Hides Page.Master behind a typed view; the cast throws InvalidCastException if the page
        /// runs under a master of another type.
        /// </summary>
        public new TableAddPage Master { get { return (TableAddPage)base.Master; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetLabels();
                SetTitles();
            }
            // Subscribed on every request, not only the first, because the subscription lives only
            // as long as this page instance; without it an add postback would reach no handler.
            Master.AddButtonClick += Master_AddButtonClick;
        }

        protected override void SetLabels()
        {
            lblName.Text = RsFieldLabels.Name;
            lblProvider.Text = RsFieldLabels.Provider;
            lblConnectionString.Text = RsFieldLabels.ConnectionString;

            btnTest.Text = RsButtons.TestConnection;
        }

        protected override void SetTitles()
        {
            // Builds the heading as "label: table name" from two resource strings.
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.ConnectionStrings);
        }

        /// <summary>
        /// Writes the script block straight into the response wherever this is called. It gives
        /// client script the generated ClientIDs of the three text boxes, which differ from their
        /// server IDs, and the resource texts for its alerts.
        /// </summary>
        protected override void RegisterJavascriptVariables()
        {
            var msg = new StringBuilder();
            msg.Append("<script type=\"text/javascript\">\n<!--\n\t");
            msg.AppendFormat("var txtNameId = \"{0}\";\n\t", txtName.ClientID);
            msg.AppendFormat("var txtProviderId = \"{0}\";\n\t", txtProvider.ClientID);
            msg.AppendFormat("var txtConnectionStringId = \"{0}\";\n\t", txtConnectionString.ClientID);
            msg.AppendFormat("var nameEmpty = \"{0}\";\n\t", RsAlerts.NameEmpty);
            msg.AppendFormat("var providerEmpty = \"{0}\";\n\t", RsAlerts.ProviderEmpty);
            msg.AppendFormat("var connectionStringEmpty = \"{0}\";\n\t", RsAlerts.ConnectionStringEmpty);
            msg.AppendFormat("var testConnectionSucceeded = \"{0}\";\n\t", RsAlerts.TestConnectionSucceeded);
            msg.AppendFormat("var testConnectionFailed = \"{0}\";\n", RsAlerts.TestConnectionFailed);
            msg.Append("//-->\n</script>\n");
            Response.Write(msg.ToString());
        }

        protected void Master_AddButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Each value is trimmed only for this check, so "  " counts as empty and throws
                // ReqFieldIsEmpty into the catch below, which logs it and shows the message; the
                // untrimmed text is what gets stored.
                if (txtName.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);
                }
                if (txtProvider.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);
                }
                if (txtConnectionString.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException(RsExceptions.ReqFieldIsEmpty);
                }

                var databaseDefinition = new DbConnectionDefinition(txtName.Text, txtProvider.Text, txtConnectionString.Text);
                this.AdministrationService.AddSystemDefinition(databaseDefinition, this.TableId);
                // A ThreadAbortException from here, such as an ending redirect raises, is caught
                // separately below so it is neither logged nor shown as an error.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        protected void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // The provider box must hold an invariant name registered with
                // DbProviderFactories, for example System.Data.SqlClient. An unknown or empty name
                // throws here and is reported as a failed test, just like a rejected connection
                // string or a failed Open; none of these is logged.
                var adoFactory = DbProviderFactories.GetFactory(txtProvider.Text);
                // The using block disposes the connection as soon as Open succeeds, so the test
                // holds no connection open.
                using (var connection = adoFactory.CreateConnection())
                {
                    connection.ConnectionString = txtConnectionString.Text;
                    connection.Open();
                }
                this.GetService<IUIService>().ShowMessage("Test connection succeeded!");
            }
            catch (Exception exception)
            {
                this.GetService<IUIService>().ShowError("Test connection failed!\n" + exception.Message);
            }
        }
    }
}
