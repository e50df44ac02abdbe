/*
 * A wizard page that creates or edits one stored connection definition. Query-string options tell
 * it whether the connection is new and, if not, which definition Id to load. On the first request
 * it fills the name box and the embedded editor. On OK it checks that the name is unique among
 * existing definitions, builds a connection through the editor that must pass a live test, then
 * adds or updates the definition. A startup script then closes the dialog and returns the
 * definition Id.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Diagnostics;
    // using SelleZo.Sequence.SAPConnector.Definitions; (no such namespace: it would hide the Definitions model class)
    using SelleZo.Sequence.SAPConnector.Models;

    public partial class SAPConnectionStringWizard : SystemDefinitionObjectPage<SAPConnectionDefinition>
    {
        private SAPConnectionStringWizardOptions options;

        public override Guid SystemTableId
        {
            get { return SAPConnectionDefinition.TableDataSourceGuid; }
        }

        private WizardTemplatedPage WizardPage 
        { 
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        private TextBox NameTextBox
        {
            get { return WizardPage.FindControl<TextBox>("NameTextBox"); }
        }

        private SAPConnectionStringEditor Editor
        {
            get { return WizardPage.FindControl<SAPConnectionStringEditor>("Editor"); }
        }

        /// <summary>
        /// Parsed once per request from the page's query string, then reused.
        /// </summary>
        private SAPConnectionStringWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SAPConnectionStringWizardOptions(this, Page.Request.Url.Query);
                }

                return options;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.WizardForm.CancelButtonClick += this.OCancelButtonClick;
            this.WizardForm.OkButtonClick += this.OnOkButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // A new connection gets a generated name. An existing one is loaded by the Id from
                // the query string, and nothing is filled if the lookup returns null.
                if (Options.IsNew)
                {
                    this.NameTextBox.Text = GetNewConnectionName();
                }
                else
                {
                    SAPConnectionDefinition definition = SAPConnectionDefinition.GetConnection(this, Options.ConnectionStringId);

                    if (definition != null)
                    {
                        this.NameTextBox.Text = definition.Name;

                        try
                        {
                            // Set before base.OnPreRender, so the editor's own PreRender, which
                            // runs after this one, already has the model to show.
                            this.Editor.Connection = definition.ToConnection();
                        }
                        catch (Exception ex)
                        {
                            // A definition that cannot be turned into a Connection is traced and
                            // reported to the user, and the page stays open with the name filled
                            // in.
                            if (DiagnosticUtility.Designtime.ShouldTraceError)
                            {
                                DiagnosticUtility.Designtime.TraceErrorData(ex);
                            }

                            this.GetService<IUIService>().ShowError("An error occured while processing the connection data.\n\nError:\n" + ex.Message);
                        }
                    }
                }
            }

            base.OnPreRender(e);
        }

        protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            if (Options.IsNew)
            {
                // Names must be unique regardless of case: any existing definition whose name
                // matches with ignoreCase true makes the input invalid.
                args.IsValid = !SAPConnectionDefinition.GetConnections(this).Any(c => string.Compare(c.Name, args.Value, true) == 0);
            }
            else
            {
                // When editing, the definition's own record is left out, so saving it under its
                // current name is still valid.
                args.IsValid = !SAPConnectionDefinition.GetConnections(this).Any(c => c.Id != Options.ConnectionStringId && string.Compare(c.Name, args.Value, true) == 0);
            }
        }

        protected void OnTestConnectionClick(object sender, EventArgs e)
        {
            try
            {
                string msg;
                this.Editor.TestConnection(out msg);
                this.GetService<IUIService>().ShowMessage(msg);
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError("Test connection failed!\n" + ex.Message);
            }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // Page validation, including the name check above, must pass before anything is saved.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                SAPConnectionDefinition connectionDef = null;
                Connection connection = null;
                string message;

                // Nothing is saved unless the connection passes both validation and a live test;
                // otherwise the editor's message is shown.
                if (this.Editor.GetValidConnection(out connection, out message))
                {
                    if (Options.IsNew)
                    {
                        // A new definition gets its Id from the constructor. An edit reuses the Id
                        // from the query string, so UpdateSystemDefinitionObject replaces the
                        // existing record.
                        connectionDef = new SAPConnectionDefinition(NameTextBox.Text, connection.ToString(true));
                        base.AddSystemDefinitionObject(connectionDef);
                    }
                    else
                    {
                        connectionDef = new SAPConnectionDefinition(Options.ConnectionStringId, NameTextBox.Text, connection.ToString(true));
                        base.UpdateSystemDefinitionObject(connectionDef);
                    }

                    // The dialog closes on the client and hands the saved definition Id to the
                    // opener through window.returnValue.
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "ClosePage", "window.returnValue=" + Sequence.Web.Utility.JsUtil.EncloseJsValueString(connectionDef.Id.ToString()) + ";window.close()", true);
                }
                else
                {
                    this.GetService<IUIService>().ShowError(message);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        private void OCancelButtonClick(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, typeof(Page), "ClosePage", "window.close()", true);
        }

        /// <summary>
        /// Picks the next free default name by taking the highest number after "Connection" in any
        /// existing name, compared without case. For example, "Connection1", "connection7" and
        /// "Main" give 1, 7 and 0, so the result is "Connection8".
        /// </summary>
        private string GetNewConnectionName()
        {
            var connections = SAPConnectionDefinition.GetConnections(this);
            
            if (connections.Any())
            {
                int max = connections.Select(conn =>
                {
                    int n;

                    // A name that is exactly "Connection", or whose suffix is not an integer,
                    // counts as 0.
                    if (!string.IsNullOrEmpty(conn.Name) &&
                        conn.Name.StartsWith("Connection", StringComparison.InvariantCultureIgnoreCase) &&
                        int.TryParse(conn.Name.Substring("Connection".Length), out n))
                    {
                        return n;
                    }

                    return 0;
                }).Max();

                return string.Format(CultureInfo.InvariantCulture, "Connection{0}", ++max);
            }
            else
            {
                // With no definitions at all, numbering starts at 1.
                return "Connection1";
            }
        }
    }
}
