/*
 * Edits a stored procedure activity's connection, procedure and parameters on a designer page. On
 * the first request, the activity's connection name (or the default one) fills a read-only text
 * box. The procedure list is loaded from that connection by searching for "spWFA" with a Contains
 * filter, and the parameter grid is bound to the saved procedure's parameters. Changing the
 * connection reloads both the list and the grid, while changing the selected procedure reloads
 * only the grid. Each grid row shows a parameter's name, type and size with an expression picker
 * prefilled from the activity, and SaveTo rebuilds the activity's parameter list from those rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;
using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;
using TextBox = SelleZo.Sequence.Forms.Web.UI.Controls.TextBox;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using System.Text;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Sp
{
    public class StoredProcedureActivityDefinition : ActivityDesignerView
    {
        /// <summary>
        /// Schema that GetEscapedStoredProcedureName puts in front of bare names, so saved names
        /// can be matched against the list values.
        /// </summary>
        private const string DefaultSchemaName = "dbo";
        /// <summary>
        /// A parameter Size of -1 is shown as "max", and SaveTo turns "max" back into -1.
        /// </summary>
        private const string MaxSizeString = "max";
        private const int MaxSizeInt = -1;

        protected TextBox ConnectionStringTextBox;
        protected Button ConnectionStringButton;
        protected System.Web.UI.WebControls.Label lblSelectStoredProcedure;
        protected ListBox lstStoredProcedures;
        protected System.Web.UI.WebControls.Label lblParameters;
        protected Grid ParametersGrid;

        // +-----------------------------------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            StoredProcedureActivity spActivity = (StoredProcedureActivity)Host.WorkflowElement;

            // Initial values load only on the first request; on postbacks the text box, list and
            // grid keep their posted state, and the change handlers reload them.
            if (!IsPostBack)
            {
                // A null DataSource or an empty connection name falls back to the default
                // connection name.
                if (string.IsNullOrEmpty(spActivity.DataSource?.ConnectionName))
                    ConnectionStringTextBox.Text = DbConnectionDefinition.DefaultConnectionName;
                else
                    ConnectionStringTextBox.Text = spActivity.DataSource.ConnectionName;

                FillSPList();
                FillParametersGrid(spActivity.StoredProcedureName);
            }

            // The page-change handler is attached on every load because event wiring does not
            // survive between requests; with no WizardForm ancestor, no page check happens.
            WizardForm wizard = GetWizard();
            if (wizard != null)
            {
                wizard.ActivePageChanged += Wizard_ActivePageChanged;
            }

            // Registers the show-modal-dialog script block for this control; OnPreRender builds
            // the connection button's dialog reference.
            ScriptManager.GetCurrent(Page).RegisterShowModalDialogScriptBlock(this);

        } // OnLoad

        // +-----------------------------------------------------------------------------------------------------
        private WizardForm GetWizard()
        {
            // Walks up the parent chain to the nearest WizardForm and returns null when there is
            // none.
            Control parent = this.Parent;
            while (parent != null && !(parent is WizardForm))
            {
                parent = parent.Parent;
            }

            return (WizardForm)parent;
        } // GetWizard()

        // +-----------------------------------------------------------------------------------------------------
        private void FillSPList()
        {
            IAdministrationService serviceAdmin = this.GetService<IAdministrationService>();
            StoredProcedureActivity spActivity = (StoredProcedureActivity)Host.WorkflowElement;
            // The list is cleared first, so reloading after a connection change does not append to
            // the old entries.
            lstStoredProcedures.Items.Clear();

            string connectionName = ConnectionStringTextBox.Text;

            IUIService uiService = this.GetService<IUIService>();

            try
            {
                // A failure while resolving the connection or querying the procedures ends in the
                // catch, which shows the message through the UI service.
                using (var manager = GetConnectionDefinition(connectionName).CreateDataObjectManager())
                {
                    //Get from ALL SPs: spWFA*
                    IEnumerable<string> spNames = manager.GetStoredProceduresByName("spWFA", SearchFilter.Contains).Cast<string>();

                    foreach (string name in spNames)
                    {
                        lstStoredProcedures.Items.Add(new ListItem(name, name));
                    }

                    // The saved procedure is reselected only when the text box names the
                    // activity's own connection; an empty saved name counts as the default
                    // connection (compared in any casing). E.g. saved name empty and box text
                    // equal to DefaultConnectionName: the saved procedure is selected; box text
                    // naming another connection: nothing is selected.
                    if (spActivity.DataSource.ConnectionName == connectionName ||
                        (string.IsNullOrWhiteSpace(spActivity.DataSource.ConnectionName) &&
                        DbConnectionDefinition.DefaultConnectionName.Equals(connectionName, StringComparison.OrdinalIgnoreCase)))
                    {
                        //Get the selected SP out of all SPs.
                        lstStoredProcedures.TrySetSelectedValue(GetEscapedStoredProcedureName(spActivity.StoredProcedureName));
                    }
                }
            }
            catch (Exception ex)
            {
                uiService.ShowError(ex.Message);
            }

        } // FillSPList

        // +-----------------------------------------------------------------------------------------------------
        private DbConnectionDefinition GetConnectionDefinition(string connectionName)
        {
            DbConnectionDefinition cnString = null;
            // Blank names and the default name (any casing) resolve to the default connection; any
            // other name is looked up through a SystemDataManager on the page's engine.
            if (string.IsNullOrWhiteSpace(connectionName) ||
                DbConnectionDefinition.DefaultConnectionName.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
            {
                cnString = DbConnectionDefinition.GetDefaultConnection();
            }
            else
            {
                cnString = DbConnectionDefinition.GetConnection(new SystemDataManager(SequencePage.Engine), connectionName);
            }

            return cnString;
        } // GetConnectionDefinition()

        // +-----------------------------------------------------------------------------------------------------
        private string GetEscapedStoredProcedureName(string name)
        {
            // Null, empty or whitespace names are returned unchanged.
            if (string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            // Names already shaped as [schema].[name], with no whitespace inside either bracket
            // pair, pass through; anything else is wrapped under dbo. E.g. spWFA_Get becomes
            // [dbo].[spWFA_Get], while [sales].[spWFA_Get] is kept as it is.
            var regex = new Regex(@"^\[\S*\]\.\[\S*\]$");

            if (regex.IsMatch(name))
            {
                return name;
            }

            return $"[{DefaultSchemaName}].[{name}]";
        } // GetEscapedStoredProcedureName()

        // +-----------------------------------------------------------------------------------------------------
        private void FillParametersGrid(string spName)
        {
            IAdministrationServiceEx serviceAdminEx = this.GetService<IAdministrationServiceEx>();
            DbParameterCollection prms = null;

            string connectionName = ConnectionStringTextBox.Text;

            IUIService uiService = this.GetService<IUIService>();

            try
            {
                // On failure the error is only traced as a warning, and prms stays null, so the
                // grid is rebound with a null data source.
                using (var manager = GetConnectionDefinition(connectionName).CreateDataObjectManager())
                {
                    prms = manager.GetStoredProcedureParameters(spName);
                }
            }
            catch (Exception exc)
            {
                DiagnosticUtility.Designtime.TraceWarning(exc.Message, exc);
            }

            ParametersGrid.DataSource = prms;
            ParametersGrid.DataBind();
        } // FillParametersGrid()

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Emits workflowId and activityId as client-side variables before the picker button is
            // wired.
            SetJavascriptParameters();

            // The connection dialog writes its result into the text box's client element and then
            // calls the client function ConnectionNameChanged with the chosen value.
            var optConnectionStrings = new ConnectionStringsWizardOptions(this);
            optConnectionStrings.ClientValueControl = ConnectionStringTextBox.ClientID;
            optConnectionStrings.ClientCallback = @"
function (value)
{
    ConnectionNameChanged(value);
}
";
            ConnectionStringButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(optConnectionStrings);

        } // OnPreRender()

        // +-----------------------------------------------------------------------------------------------------
        protected override void Render(HtmlTextWriter writer)
        {
            // ReadOnly is set at render time, after the page's view state has been saved.
            ConnectionStringTextBox.ReadOnly = true;
            base.Render(writer);
        } // Render()

        // +-----------------------------------------------------------------------------------------------------
        private void Wizard_ActivePageChanged(object sender, EventArgs e)
        {
            StoredProcedureActivity activity = (StoredProcedureActivity)Host.WorkflowElement;

            // The check only runs for an activity that already names a stored procedure. Reaching
            // page index 1 with nothing selected in the list shows an error; nothing else blocks
            // the page change.
            if (!String.IsNullOrEmpty(activity.StoredProcedureName))
            {
                WizardForm tab = (WizardForm)sender;
                if (tab != null)
                {
                    int selectedPage = tab.ActivePageIndex;
                    if (selectedPage == 1)
                    {
                        //Verify an Item was selected
                        if (lstStoredProcedures.SelectedIndex == -1)
                        {
                            //Error Message
                            IUIService uiService = this.GetService<IUIService>();
                            string message = "The stored procedure defined in this activity does not exist or does not start with 'spWFA'.";
                            uiService.ShowError(message);
                        }
                    }
                }
            }
        } // Wizard_ActivePageChanged()

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        public override void SaveTo(Activity workflowElement)
        {
            // All rows are read into a temporary list first, and the activity's parameters are
            // only cleared and refilled after every row has been read.
            List<DbDataSourceParameter> gridParameters = new List<DbDataSourceParameter>();
            StoredProcedureActivity spActivity = (StoredProcedureActivity)workflowElement;

            //Create an Array of all parameters info in ParametersGrid
            foreach (GridDataItem item in ParametersGrid.MasterTableView.Items)
            {
                Label nameLabel = item.FindControl<Label>("NameLabel");
                Label typeLabel = item.FindControl<Label>("TypeLabel");
                Label sizeLabel = item.FindControl<Label>("SizeLabel");
                ExpressionPickerTextBox txbParameterExpression = item.FindControl<ExpressionPickerTextBox>("ParameterExpressionTextbox");

                // The type text is shown lowercased in the grid and is parsed back
                // case-insensitively by GetParamType, e.g. "int32" gives DbType.Int32.
                DbDataSourceParameter prm = new DbDataSourceParameter(nameLabel.Text, GetParamType(typeLabel.Text), txbParameterExpression.ExpressionValue);

                int size;
                // "max" in any casing maps to -1; otherwise the number is parsed, and text that is
                // not a number gives a size of 0.
                if (sizeLabel.Text.Equals(MaxSizeString, StringComparison.OrdinalIgnoreCase))
                {
                    size = MaxSizeInt;  //Max
                }
                else
                {
                    Int32.TryParse(sizeLabel.Text, out size);
                }
                prm.Size = size;

                gridParameters.Add(prm);
            }

            //Set WFA activity fields
            spActivity.DataSource.ConnectionName = ConnectionStringTextBox.Text;
            spActivity.StoredProcedureName = lstStoredProcedures.SelectedValue;
            spActivity.Parameters.Clear();
            foreach (var item in gridParameters)
            {
                spActivity.Parameters.Add(item);
            }

        } // SaveTo()

        // +-----------------------------------------------------------------------------------------------------
        private DbType GetParamType(string typeName)
        {
            DbType param;
            // When the text matches no DbType member, TryParse leaves param as default(DbType).
            Enum.TryParse(typeName, true, out param);

            return param;
        } //GetParamType()

        // +-----------------------------------------------------------------------------------------------------
        private void SetJavascriptParameters()
        {
            StoredProcedureActivity spActivity = (StoredProcedureActivity)Host.WorkflowElement;

            StringBuilder scriptBuilder = new StringBuilder();
            // The block declares workflowId, read from the request and JavaScript-encoded, and
            // activityId. It is registered under the key "variables" for this control type, so
            // repeated registration in one response is not duplicated.
            scriptBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
            scriptBuilder.AppendFormat("var workflowId = '{0}';\n\t", AntiXss.JavaScriptEncode(Request["workflowId"], false));
            scriptBuilder.AppendFormat("var activityId = '{0}';\n\t", spActivity.Id);
            scriptBuilder.Append("//-->\n</script>\n");
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "variables", scriptBuilder.ToString(), false);

        } // SetJavascriptParameters()

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Every time we change the value of the connection string textbox, we reload SP List
        /// </summary>
        protected void ConnectionStringTextBox_TextChanged(object sender, EventArgs e)
        {
            // The list is filled before the grid, so the grid shows the reselected procedure, or
            // is asked for an empty name when nothing matches on the new connection.
            FillSPList();
            FillParametersGrid(lstStoredProcedures.SelectedValue);
        }

        // +-----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Every time the user selects an item from the stored procedure grid, we reload the parameters grid
        /// </summary>
        protected void lstStoredProcedures_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillParametersGrid(lstStoredProcedures.SelectedValue);
        }

        // +-----------------------------------------------------------------------------------------------------
        // +-----------------------------------------------------------------------------------------------------
        protected void ParametersGrid_ItemCreated(object sender, GridItemEventArgs e)
        {
            // Only data rows have a picker. The handler is hooked when rows are created rather
            // than when they are bound, so it is also attached when rows are rebuilt without data
            // binding.
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                ExpressionPickerTextBox pickerParam;
                pickerParam = e.Item.FindControl<ExpressionPickerTextBox>("ParameterExpressionTextbox");

                pickerParam.RetrieveRuntime += OnRetrieveRuntime;
            }
        }

        // +-----------------------------------------------------------------------------------------------------
        protected void ParametersGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            StoredProcedureActivity spActivity = (StoredProcedureActivity)Host.WorkflowElement;

            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                // Each data item is a DbParameter from FillParametersGrid; the type is shown
                // lowercased and a size of -1 as "max", the forms SaveTo parses back.
                var prm = (DbParameter)e.Item.DataItem;
                Label nameLabel = e.Item.FindControl<Label>("NameLabel");
                Label typeLabel = e.Item.FindControl<Label>("TypeLabel");
                Label sizeLabel = e.Item.FindControl<Label>("SizeLabel");
                ExpressionPickerTextBox pickerParam = e.Item.FindControl<ExpressionPickerTextBox>("ParameterExpressionTextbox");

                nameLabel.Text = prm.ParameterName;
                nameLabel.ToolTip = nameLabel.Text;
                typeLabel.Text = prm.DbType.ToString().ToLower();
                typeLabel.ToolTip = typeLabel.Text;
                sizeLabel.Text = prm.Size != MaxSizeInt ? prm.Size.ToString() : MaxSizeString;
                sizeLabel.ToolTip = sizeLabel.Text;

                // The saved expression is looked up by exact parameter name, so a parameter new to
                // the procedure gets empty text. E.g. with only @Id saved, the @Id row is
                // prefilled and an @Name row is left empty.
                string savedValue = spActivity.Parameters.FirstOrDefault(p => p.ParameterName == prm.ParameterName) != null ?
                    spActivity.Parameters[prm.ParameterName].Value.ToString() :
                    string.Empty;
                pickerParam.Text = savedValue;
                pickerParam.ToolTip = savedValue;
            }
        }

        // +-----------------------------------------------------------------------------------------------------
        private void OnRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            StoredProcedureActivity spActivity = (StoredProcedureActivity)Host.WorkflowElement;
            // Expression pickers in the grid receive the workflow and the activity, in that order,
            // as runtime arguments.
            e.RuntimeArguments = new object[] { spActivity.Workflow, spActivity };
        }

    } // StoredProcedureActivityDefinition

} // SelleZo.Sequence.Design.Web.UI.Activities.Sp
