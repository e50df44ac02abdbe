/*
 * Edits a stored database connection definition made of a name, a provider invariant name and a
 * connection string. Overrides of the TableUpdateBasePage hooks fill the labels and title, emit
 * the client variables, and load the existing record identified by Id. The TableUpdatePage master
 * raises UpdateButtonClick when Update posts back. The handler checks the fields, builds a
 * DbConnectionDefinition and saves it through AdministrationService.UpdateSystemDefinition before
 * redirecting. btnTest_Click opens a throwaway connection to check the entered values without
 * saving anything.
 */
using System;
using System.Text;
using System.Data.Common;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateConnectionString : BasePages.TableUpdateBasePage
    {
        public new TableUpdatePage Master
        {
            get { return (TableUpdatePage)base.Master; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Subscribed on every request, postbacks included, because event handlers are not
            // persisted between requests.
            Master.UpdateButtonClick += new EventHandler<EventArgs>(Master_UpdateButtonClick);
        }

        protected void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Trimming is used only for this emptiness check; the untrimmed text is what gets
                // saved. All three fields report the same message, and the first empty field, in
                // the order name, provider, connection string, stops the save.
                if (this.txtName.Text.Trim().Length == 0)
                    throw new InvalidOperationException(Resources.RsExceptions.ReqFieldIsEmpty);
                else if (this.txtProvider.Text.Trim().Length == 0)
                    throw new InvalidOperationException(Resources.RsExceptions.ReqFieldIsEmpty);
                else if (this.txtConnectionString.Text.Trim().Length == 0)
                    throw new InvalidOperationException(Resources.RsExceptions.ReqFieldIsEmpty);

                // Id is the key of the record being edited, so the new values replace that record
                // rather than adding a new one.
                DbConnectionDefinition connectionString = new DbConnectionDefinition(
                    this.Id, this.txtName.Text, this.txtProvider.Text, this.txtConnectionString.Text);

                AdministrationService.UpdateSystemDefinition(connectionString, this.TableId);
                // If the redirect ends the request with a ThreadAbortException, the empty catch
                // below keeps it out of the error log and the error display. The runtime re-raises
                // that exception when the catch ends.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Failures are logged and shown, and the user stays on the page.
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        protected override void SetLabels()
        {
            this.lblName.Text = Resources.RsFieldLabels.Name;
            this.lblProvider.Text = Resources.RsFieldLabels.Provider;
            this.lblConnectionString.Text = Resources.RsFieldLabels.ConnectionString;
            this.btnTest.Text = Resources.RsButtons.TestConnection;
        }

        protected override void SetTitles()
        {
            this.lblTableName.Text = string.Format("{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.ConnectionStrings);
        }

        /// <summary>
        /// ClientID gives the rendered element ids, so client script can find the three text boxes.
        /// Response.Write sends the block straight to the output instead of registering it with the
        /// page.
        /// </summary>
        protected override void RegisterJavascriptVariables()
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("<script type=\"text/javascript\">\n<!--\n");
            sbScript.AppendFormat("	var txtNameId = \"{0}\";\n", this.txtName.ClientID);
            sbScript.AppendFormat("	var txtProviderId = \"{0}\";\n", this.txtProvider.ClientID);
            sbScript.AppendFormat("	var txtConnectionStringId = \"{0}\";\n", this.txtConnectionString.ClientID);

            sbScript.AppendFormat("	var nameEmpty = \"{0}\";\n", Resources.RsAlerts.NameEmpty);
            sbScript.AppendFormat("	var providerEmpty = \"{0}\";\n", Resources.RsAlerts.ProviderEmpty);
            sbScript.AppendFormat("	var connectionStringEmpty = \"{0}\";\n", Resources.RsAlerts.ConnectionStringEmpty);
            sbScript.AppendFormat("	var testConnectionSucceeded = \"{0}\";\n", Resources.RsAlerts.TestConnectionSucceeded);
            sbScript.AppendFormat("	var testConnectionFailed = \"{0}\";\n", Resources.RsAlerts.TestConnectionFailed);
            sbScript.Append("//-->\n</script>\n");
            Response.Write(sbScript.ToString());
        }

        protected override void LoadData()
        {
            // Loads the definition stored under this page's Id from the definition service's data
            // manager.
            DbConnectionDefinition connectionString = DbConnectionDefinition.GetConnection(this.DefinitionService.DataManager, this.Id);
            this.txtName.Text = connectionString.Name;
            this.txtProvider.Text = connectionString.Provider;
            this.txtConnectionString.Text = connectionString.ConnectionString;
        }

        protected void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // GetFactory throws ArgumentException for an unregistered provider name. That
                // error, and any failure in Open, ends in the catch and is shown as a failed test.
                DbProviderFactory providerFactory = DbProviderFactories.GetFactory(this.txtProvider.Text);

                // The using block closes and disposes the connection, including when Open throws.
                // A successful Open is the whole test.
                using (DbConnection dbConnection = providerFactory.CreateConnection())
                {
                    dbConnection.ConnectionString = this.txtConnectionString.Text;
                    dbConnection.Open();
                }

                this.GetService<IUIService>().ShowMessage("Test connection succeeded!");
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError("Test connection failed!\n" + ex.Message);
            }
        }
    }
}
