/*
 * Edits how one function definition's export, import, changing and table parameters are exposed,
 * then checks the result before the dialog window closes. The function is found in the model by
 * the id in the wizard options and cached. Four grids, one per parameter kind, are filled from its
 * lists through a nested data manager that is keyed by the active view index. On each tab switch
 * and on OK, the rows of the visible grid are copied back into the matching list by row index,
 * with names trimmed and made into valid identifiers, and a failed save cancels the switch. OK
 * then runs ValidateInput, which shows the first error and moves to its tab, or on success returns
 * the value of the definition's client control as the dialog's result and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using GridView = System.Web.UI.WebControls.GridView;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SAPConnector.Models;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models
{
    public class FunctionWizard : SAPConsumerPage
    {
        /// <summary>
        /// These indexes are shared by the tab strip, the MultiView and ViewsDataManager.GetData,
        /// so tab N, view N and the list returned for type N must stay in the same order; for
        /// example tab 2 must show the ChangingGridView that SaveChanging reads and that GetData
        /// fills with Changings.
        /// </summary>
        private const int ExportsViewPageIndex = 0;
        private const int ImportsViewPageIndex = 1;
        private const int ChangingViewPageIndex = 2;
        private const int TablesViewPageIndex = 3;

        /// <summary>
        /// Cache for the Function property; it is null until first read and stays null when no
        /// function in the model has the options' DefinitionId.
        /// </summary>
        private FunctionDefinition function = null;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage FunctionPage;

        private FunctionDefinition Function
        {
	        get 
	        { 
	            // A miss leaves the field null, so the lookup by DefinitionId runs again on the
	            // next access and every caller sees null until a match exists.
	            if (this.function == null)
                    this.function = Definition.Model.Functions.FirstOrDefault(d => d.Id == ((FunctionWizardOptions)Options).DefinitionId);

                return this.function;
	        }
        }

        private WizardTemplatedPage WizardPage
        {
            // This and every control accessor below look their control up inside the active wizard
            // page on each call rather than keeping a reference.
            get { return (WizardTemplatedPage)this.WizardForm.ActivePage; }
        }

        private TextBox NameTextBox
        {
            get { return this.WizardPage.FindControl<TextBox>("NameTextBox"); }
        }

        private TextBox MethodTextBox
        {
            get { return this.WizardPage.FindControl<TextBox>("MethodTextBox"); }
        }

        private TabStrip Tabs
        {
            get
            {
                return this.WizardPage.FindControl<TabStrip>("Tabs");
            }
        }

        private MultiView FuncViews
        {
            get
            {
                return this.WizardPage.FindControl<MultiView>("FuncViews");
            }
        }

        private GridView ExportsGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("ExportsGridView");
            }
        }

        private GridView ImportsGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("ImportsGridView");
            }
        }

        private GridView ChangingGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("ChangingGridView");
            }
        }

        private GridView TablesGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("TablesGridView");
            }
        }

        private Boolean ReuseClasses
        {
            // Returns true; the export, import and changing structure-name collision checks and
            // the table-name collision checks in ValidateInput run only when this is false.
            get { return true; }
        }
        
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The data source feeds all four grids; which list it returns depends on the type
            // parameter wired below.
            ObjectDataSource viewsDs = this.WizardPage.FindControl<ObjectDataSource>("ViewsDs");
            if (!IsPostBack)
            {
                // Binds GetData's type argument to FuncViews.ActiveViewIndex, so a grid being
                // bound receives the list for the active view; the parameter is added only on the
                // first request.
                viewsDs.SelectParameters.Add(new ControlParameter("type", "FuncViews", "ActiveViewIndex"));
            }
            viewsDs.TypeName = typeof(ViewsDataManager).AssemblyQualifiedName;
            viewsDs.SelectMethod = "GetData";
            // ObjectDataSource would otherwise create ViewsDataManager itself, but the class has
            // only a constructor that needs this wizard, so the handler supplies the instance.
            viewsDs.ObjectCreating += new ObjectDataSourceObjectEventHandler(OnViewsDsObjectCreating);
            viewsDs.Selecting += new ObjectDataSourceSelectingEventHandler(OnViewsDsSelecting);

            // TextChanged is raised on postback when the text differs, and the handler writes the
            // new method name into the cached model so ValidateInput checks it.
            this.MethodTextBox.TextChanged += new EventHandler(OnMethodTextBoxTextChanged);

            TabStrip tabs = this.Tabs;
            // Saving the visible grid before the switch lets a failed save, such as two return
            // values, cancel the change and keep the user on the tab with the problem.
            tabs.SelectedIndexChanging += new EventHandler<CancelEventArgs>(OnTabsSelectedIndexChanging);
            tabs.SelectedIndexChanged += new EventHandler(OnTabsSelectedIndexChanged);

            // Each row handler copies one parameter into its row's controls and prepares the edit
            // button that opens the structure field wizard for that row.
            this.ExportsGridView.RowDataBound += new GridViewRowEventHandler(OnExportsGridViewRowDataBound);
            this.ImportsGridView.RowDataBound += new GridViewRowEventHandler(OnImportsGridViewRowDataBound);
            this.ChangingGridView.RowDataBound += new GridViewRowEventHandler(OnChangingGridViewRowDataBound);
            this.TablesGridView.RowDataBound += new GridViewRowEventHandler(OnTablesGridViewRowDataBound);

            this.WizardForm.OkButtonClick += new EventHandler(this.OnOkButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The name and method boxes are filled from the model only on the first request; later
            // requests keep what the user typed.
            if (!this.Page.IsPostBack)
            {
                var function = this.Function;

                if (function == null)
                {
                    // With no matching function the user sees an error and a startup script closes
                    // the window; the early return also skips the modal dialog script and the base
                    // pre-render for this request.
                    this.ShowError("The application could not read structure of the function.");
                    this.ClientScript.RegisterStartupScript(typeof(Page), 
                        "CloseWindowScript", "window.close()", true);

                    return;
                }

                this.NameTextBox.Text = function.Name;
                this.MethodTextBox.Text = function.MethodName;
            }

            this.ClientScript.RegisterShowModalDialogScriptBlock(this);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var cancelButton = this.WizardPage.FindControl<Button>("Cancel");
            // Returning false from the client handler keeps the Cancel button from posting back,
            // so cancelling never reaches the server; this is set on every render.
            cancelButton.OnClientClick = "window.close(); return false;";

            base.Render(writer);
        }

        internal override SAPConsumerPageOptions CreateWizardOptions()
        {
            // Options are built from the query string of the request URL; the Function property
            // reads DefinitionId from them as FunctionWizardOptions.
            return new FunctionWizardOptions(this, this.Request.Url.Query);
        }

        private void OnMethodTextBoxTextChanged(object sender, EventArgs e)
        {
            this.Function.MethodName = this.MethodTextBox.Text;
        }

        private void OnTabsSelectedIndexChanging(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.SaveActiveView())
                e.Cancel = true;
        }

        private void OnTabsSelectedIndexChanged(object sender, EventArgs e)
        {
            TabStrip tabs = (TabStrip)sender;
            // Shows the view whose index equals the selected tab, relying on the shared index
            // order.
            this.FuncViews.ActiveViewIndex = tabs.SelectedIndex;
        }

        private void OnExportsGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;

            // Header, footer and other non-data rows have no parameter and are skipped.
            if (row.RowType != DataControlRowType.DataRow)
                return;

            // DataItem is an entry of Function.Exports, because GetData returns that list itself
            // for view 0.
            var item = (ExportDefinition)row.DataItem;

            var passCheckBox = (CheckBox)row.FindControl("PassCheckBox");
            // Flags are stored as strings; Convert.ToBoolean accepts "True" or "False" in any
            // letter case and gives false for a null string.
            passCheckBox.Checked = Convert.ToBoolean(item.Passed);

            var typeLiteral = (Literal)row.FindControl("TypeLiteral");
            typeLiteral.Text = item.DataType;

            var nameLiteral = (Literal)row.FindControl("NameLiteral");
            nameLiteral.Text = item.Name;

            var variableTextBox = (TextBox)row.FindControl("VariableTextBox");
            variableTextBox.Text = item.Variable;

            var valueTextBox = (TextBox)row.FindControl("ValueTextBox");
            valueTextBox.Text = item.Value;

            var structureNameTextBox = (TextBox)row.FindControl("StructureNameTextBox");
            structureNameTextBox.Text = item.StructureName;

            Button editButton = (Button)row.FindControl("EditButton");
            // Only STRUCTURE and ITAB parameters have fields to edit; for any other type the
            // button is disabled with a tooltip and no dialog script is attached.
            if (item.DataType != "STRUCTURE" && item.DataType != "ITAB")
            {
                editButton.Enabled = false;
                editButton.ToolTip = "The current data type is not of type STRUCTURE or ITAB.";
                return;
            }

            // RowType and RowIndex tell the structure field wizard which parameter to open, e.g.
            // RowType "Exports" with RowIndex 2 for the third export; ClientValueControl gets the
            // same client id that OnOkButtonClick reads the result from.
            StructureFieldWizardOptions options = new StructureFieldWizardOptions(this)
            {
                ClientValueControl = this.DefinitionClientName,
                DefinitionId = this.Function.Id,
                RowType = "Exports",
                RowIndex = row.RowIndex,
            };

            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        private void OnImportsGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;

            if (row.RowType != DataControlRowType.DataRow)
                return;

            var item = (ImportDefinition)row.DataItem;

            var returnCheckBox = (CheckBox)row.FindControl("ReturnCheckBox");
            // Imports carry a Returned flag in addition to Passed; the limit of one returned value
            // is enforced in SaveImports, SaveTables and ValidateInput.
            returnCheckBox.Checked = Convert.ToBoolean(item.Returned);

            var passCheckBox = (CheckBox)row.FindControl("PassCheckBox");
            passCheckBox.Checked = Convert.ToBoolean(item.Passed);

            var typeLiteral = (Literal)row.FindControl("TypeLiteral");
            typeLiteral.Text = item.DataType;

            var nameLiteral = (Literal)row.FindControl("NameLiteral");
            nameLiteral.Text = item.Name;

            var variableTextBox = (TextBox)row.FindControl("VariableTextBox");
            variableTextBox.Text = item.Variable;

            var structureNameTextBox = (TextBox)row.FindControl("StructureNameTextBox");
            structureNameTextBox.Text = item.StructureName;

            Button editButton = (Button)row.FindControl("EditButton");
            // Same rule as exports: only STRUCTURE and ITAB rows get an active edit button.
            if (item.DataType != "STRUCTURE" && item.DataType != "ITAB")
            {
                editButton.Enabled = false;
                editButton.ToolTip = "The current data type is not of type STRUCTURE or ITAB.";
                return;
            }

            StructureFieldWizardOptions options = new StructureFieldWizardOptions(this)
            {
                ClientValueControl = this.DefinitionClientName,
                DefinitionId = this.Function.Id,
                RowType = "Imports",
                RowIndex = row.RowIndex,
            };

            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        private void OnChangingGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;

            if (row.RowType != DataControlRowType.DataRow)
                return;

            var item = (ChangingDefinition)row.DataItem;

            var passCheckBox = (CheckBox)row.FindControl("PassCheckBox");
            passCheckBox.Checked = Convert.ToBoolean(item.Passed);

            var typeLiteral = (Literal)row.FindControl("TypeLiteral");
            typeLiteral.Text = item.DataType;

            var nameLiteral = (Literal)row.FindControl("NameLiteral");
            nameLiteral.Text = item.Name;

            var variableTextBox = (TextBox)row.FindControl("VariableTextBox");
            variableTextBox.Text = item.Variable;

            var structureNameTextBox = (TextBox)row.FindControl("StructureNameTextBox");
            structureNameTextBox.Text = item.StructureName;

            Button editButton = (Button)row.FindControl("EditButton");
            // Changing parameters allow field editing only for STRUCTURE, not for ITAB.
            if (item.DataType != "STRUCTURE")
            {
                editButton.Enabled = false;
                editButton.ToolTip = "The current data type is not of type STRUCTURE.";
                return;
            }

            StructureFieldWizardOptions options = new StructureFieldWizardOptions(this)
            {
                ClientValueControl = this.DefinitionClientName,
                DefinitionId = this.Function.Id,
                RowType = "Changing",
                RowIndex = row.RowIndex,
            };

            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        private void OnTablesGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;

            if (row.RowType != DataControlRowType.DataRow)
                return;

            // Table rows have no type column, and their edit button is enabled with a dialog
            // script for every row.
            var item = (FTableDefinition)row.DataItem;

            var returnCheckBox = (CheckBox)row.FindControl("ReturnCheckBox");
            returnCheckBox.Checked = Convert.ToBoolean(item.Returned);

            var passCheckBox = (CheckBox)row.FindControl("PassCheckBox");
            passCheckBox.Checked = Convert.ToBoolean(item.Passed);

            var nameLiteral = (Literal)row.FindControl("NameLiteral");
            nameLiteral.Text = item.Name;

            var variableTextBox = (TextBox)row.FindControl("VariableTextBox");
            variableTextBox.Text = item.Variable;

            var tableNameTextBox = (TextBox)row.FindControl("TableNameTextBox");
            tableNameTextBox.Text = item.TableName;

            var structureNameTextBox = (TextBox)row.FindControl("StructureNameTextBox");
            structureNameTextBox.Text = item.StructureName;

            StructureFieldWizardOptions options = new StructureFieldWizardOptions(this)
            {
                ClientValueControl = this.DefinitionClientName,
                DefinitionId = this.Function.Id,
                RowType = "Tables",
                RowIndex = row.RowIndex,
            };

            Button editButton = (Button)row.FindControl("EditButton");
            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        private void OnViewsDsObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            // Gives the data source a manager bound to this page so GetData can read the cached
            // Function.
            e.ObjectInstance = new ViewsDataManager(this);
        }

        private void OnViewsDsSelecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // Stops when any page validator failed; nothing is saved in that case.
            if (!Page.IsValid) return;

            try
            {
                // Saving first copies the visible grid into the model so validation sees current
                // edits; the other tabs were saved when the user left them.
                if (!SaveActiveView()) return;
                if (!ValidateInput()) return;

                // On success the dialog's return value becomes the current value of the element
                // with the definition's client id, then the window closes; the script runs once
                // the response has loaded in the browser.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "ClosePage",
                    "window.returnValue=document.getElementById(\"" + this.DefinitionClientName + "\").value;window.close()",
                    true);
            }
            catch (Exception ex)
            {
                // Any exception from saving or validating is shown, and the window stays open.
                ShowError(ex);
            }
        }

        protected void OCancelButtonClick(object sender, EventArgs e)
        {
            // Writes a bare page whose only script closes the window, then ends the response so
            // the rest of the page is not rendered.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.close()\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        
        private bool SaveActiveView()
        {
            // Only the grid of the selected tab is saved; an unknown index, such as -1 with no tab
            // selected, returns false, which cancels a tab switch and stops OK.
            int ActiveIndex = this.Tabs.SelectedIndex;
            switch (ActiveIndex)
            {
                case ExportsViewPageIndex:
                    return this.SaveExports();

                case ImportsViewPageIndex:
                    return this.SaveImports();

                case ChangingViewPageIndex:
                    return this.SaveChanging();

                case TablesViewPageIndex:
                    return this.SaveTables();

                default:
                    return false;
            }
        }

        private Boolean SaveExports()
        {
            // Rows are matched to Function.Exports by RowIndex, which holds while the grid shows
            // the whole list in its own order, as GetData returns the list itself.
            foreach (GridViewRow row in this.ExportsGridView.Rows)
			{
                var item = Function.Exports[row.RowIndex];
                
                // Names are trimmed and, when non-empty but not a valid identifier, replaced by
                // the helper's converted form; an empty name stays empty.
                string variableName = ((TextBox)row.FindControl("VariableTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(variableName) && !Utility.Helper.IsValidIdentifier(variableName))
                {
                    variableName = Utility.Helper.ConvertNameToValidIdentifier(variableName);
                }

                string structureName = ((TextBox)row.FindControl("StructureNameTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(structureName) && !Utility.Helper.IsValidIdentifier(structureName))
                {
                    structureName = Utility.Helper.ConvertNameToValidIdentifier(structureName);
                }

                // Flags are written back as "True" or "False", the form the row handlers and
                // validations read with Convert.ToBoolean.
                item.Passed = ((CheckBox)row.FindControl("PassCheckBox")).Checked.ToString();
                item.Variable = variableName;
                item.StructureName = structureName;
                // The value is stored as typed, without the trimming and conversion the names get.
                item.Value = ((TextBox)row.FindControl("ValueTextBox")).Text;
			}

            // Exports have no rule across rows, so this save always succeeds.
            return true;
        }

        private Boolean SaveImports()
        {
            foreach (GridViewRow row in this.ImportsGridView.Rows)
			{
                // Same index mapping as exports, against Function.Imports.
                var item = Function.Imports[row.RowIndex];
                
                string variableName = ((TextBox)row.FindControl("VariableTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(variableName) && !Utility.Helper.IsValidIdentifier(variableName))
                {
                    variableName = Utility.Helper.ConvertNameToValidIdentifier(variableName);
                }

                string structureName = ((TextBox)row.FindControl("StructureNameTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(structureName) && !Utility.Helper.IsValidIdentifier(structureName))
                {
                    structureName = Utility.Helper.ConvertNameToValidIdentifier(structureName);
                }

                item.Returned = ((CheckBox)row.FindControl("ReturnCheckBox")).Checked.ToString();
                item.Passed = ((CheckBox)row.FindControl("PassCheckBox")).Checked.ToString();
                item.Variable = variableName;
                item.StructureName = structureName;
            }

            // Return flags are counted across imports and tables together; e.g. one returned
            // import plus one returned table gives 2 and fails. The rows are already written to
            // the model, so the flags stay set until the user changes them.
            if (((Function.Tables.Count(e => Convert.ToBoolean(e.Returned)) +
                 Function.Imports.Count(e => Convert.ToBoolean(e.Returned))) > 1))
            {
                ShowError("Just one return value is allowed to be selected.");
                return false;
            }

            return true;
        }

        private Boolean SaveChanging()
        {
            foreach (GridViewRow row in this.ChangingGridView.Rows)
            {
                var item = Function.Changings[row.RowIndex];

                string variableName = ((TextBox)row.FindControl("VariableTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(variableName) && !Utility.Helper.IsValidIdentifier(variableName))
                {
                    variableName = Utility.Helper.ConvertNameToValidIdentifier(variableName);
                }

                string structureName = ((TextBox)row.FindControl("StructureNameTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(structureName) && !Utility.Helper.IsValidIdentifier(structureName))
                {
                    structureName = Utility.Helper.ConvertNameToValidIdentifier(structureName);
                }

                item.Passed = ((CheckBox)row.FindControl("PassCheckBox")).Checked.ToString();
                item.Variable = variableName;
                item.StructureName = structureName;
			}

            // Changing parameters have no return flag, so this save always succeeds.
            return true;
        }

        private Boolean SaveTables()
        {
            foreach (GridViewRow row in this.TablesGridView.Rows)
			{
                var item = Function.Tables[row.RowIndex];

                string variableName = ((TextBox)row.FindControl("VariableTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(variableName) && !Utility.Helper.IsValidIdentifier(variableName))
                {
                    variableName = Utility.Helper.ConvertNameToValidIdentifier(variableName);
                }

                string structureName = ((TextBox)row.FindControl("StructureNameTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(structureName) && !Utility.Helper.IsValidIdentifier(structureName))
                {
                    structureName = Utility.Helper.ConvertNameToValidIdentifier(structureName);
                }

                // Tables also carry a table name, normalized like the variable and structure
                // names.
                string tableName = ((TextBox)row.FindControl("TableNameTextBox")).Text.Trim();
                if (!String.IsNullOrEmpty(tableName) && !Utility.Helper.IsValidIdentifier(tableName))
                {
                    tableName = Utility.Helper.ConvertNameToValidIdentifier(tableName);
                }

                item.Returned = ((CheckBox)row.FindControl("ReturnCheckBox")).Checked.ToString();
                item.Passed = ((CheckBox)row.FindControl("PassCheckBox")).Checked.ToString();
                item.Variable = variableName;
                item.TableName = tableName;
                item.StructureName = structureName;
			}

            // Same shared limit as in SaveImports, since table and import returns count toward one
            // total.
            if (((Function.Tables.Count(e => Convert.ToBoolean(e.Returned)) +
                 Function.Imports.Count(e => Convert.ToBoolean(e.Returned))) > 1)) 
            { 
                ShowError("Just one return value is allowed to be selected.");
                return false;
            }

            return true;
        }

        private void ShowError(string error)
        {
            // Both overloads send the message through the IUIService obtained from GetService.
            this.GetService<IUIService>().ShowError(error);
        }

        private void ShowError(Exception ex)
        {
            this.GetService<IUIService>().ShowError(ex);
        }

        private Boolean ValidateInput()
        {
            // Runs its checks in a fixed order and stops at the first failure, showing one
            // message; later checks can rely on the earlier ones having passed.
            var definiiton = this.Definition.Model;
            // name and type are written by the Exists lambdas below and read after Exists returns;
            // since Exists stops at the first match, name then holds the failing parameter's name.
            var name = String.Empty;
            var type = String.Empty;

            // The method name must be a valid identifier that is not reserved.
            if (!Utility.Helper.IsValidIdentifier(this.Function.MethodName) ||
                Utility.Helper.IsReservedName(this.Function.MethodName))
            {
                this.ShowError("Method name is not a valid identifier.");
                return false;
            }

            // The method name must not match any other object name already known to the model.
            if (definiiton.ExistsObjectWithIdenticalName(this.Function.MethodName))
            {
                this.ShowError("Method name is not an unique name within the context of the ERP file.");
                return false;
            }

            // Checked again here because SaveActiveView counts returns only when the imports or
            // tables tab is the one being saved, e.g. not when OK is pressed on the exports tab.
            if (((Function.Tables.Count(e => Convert.ToBoolean(e.Returned)) +
                 Function.Imports.Count(e => Convert.ToBoolean(e.Returned))) > 1))
            {
                this.ShowError("Just one return value is allowed to be selected.");
                return false;
            }

            // Each loop throws an Exception carrying the parameter name to leave ForEach at the
            // first bad parameter; only passed parameters, or returned imports and tables, are
            // checked, and a null field list is passed over.
            try
            {
                this.Function.Exports.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Passed) && e.DataType == "STRUCTURE" && e.StructureFields != null)
                        if (!ValidateForUniqueNameInFields(e.StructureFields))
                        {
                            // Selects the tab of the failing parameter before throwing so the user
                            // is taken to it.
                            this.Tabs.SelectedIndex = ExportsViewPageIndex;
                            throw new Exception(e.Name);
                        }
                });

                this.Function.Imports.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                    {
                        if (e.DataType == "STRUCTURE" && e.StructureFields != null)
                            if (!ValidateForUniqueNameInFields(e.StructureFields))
                            {
                                this.Tabs.SelectedIndex = ImportsViewPageIndex;
                                throw new Exception(e.Name);
                            }
                    }
                });

                this.Function.Changings.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Passed) && e.DataType == "STRUCTURE" && e.StructureFields != null)
                        if (!ValidateForUniqueNameInFields(e.StructureFields))
                        {
                            this.Tabs.SelectedIndex = ChangingViewPageIndex;
                            throw new Exception(e.Name);
                        }
                });

                this.Function.Tables.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                    {
                        if (e.StructureFields != null)
                            if (!ValidateForUniqueNameInFields(e.StructureFields))
                            {
                                this.Tabs.SelectedIndex = TablesViewPageIndex;
                                throw new Exception(e.Name);
                            }
                    }
                });
            }
            catch (Exception ex)
            {
                // Every exception from the loops reaches here, and its message is used as the
                // parameter name in the error.
                ShowError(string.Format("Structure fields for parameter {0} are not unique or using reserved names.\n\nPlease provide an unique value as property names.", ex.Message));
                return false;
            }

            // variableNames and structureNames are shared by all four kinds, so the same variable
            // in an export and a table counts as a duplicate; tableNames is used only by tables.
            var structureNames = new List<String>();
            var variableNames = new List<String>();
            var tableNames = new List<String>();

            try
            {
                this.Function.Exports.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Passed))
                    {
                        // The helper receives the running list; the catch below treats any
                        // exception it throws as a duplicate and prints the exception message as
                        // the name.
                        Utility.Helper.ValidateForUniqueNameInObject(variableNames, e.Variable);
                        Utility.Helper.ValidateForUniqueNameInObject(structureNames, e.StructureName);
                    }
                });

                this.Function.Imports.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                    {
                        Utility.Helper.ValidateForUniqueNameInObject(variableNames, e.Variable);
                        Utility.Helper.ValidateForUniqueNameInObject(structureNames, e.StructureName);
                    }
                });

                this.Function.Changings.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Passed))
                    {
                        Utility.Helper.ValidateForUniqueNameInObject(variableNames, e.Variable);
                        Utility.Helper.ValidateForUniqueNameInObject(structureNames, e.StructureName);
                    }
                });

                this.Function.Tables.ForEach(e =>
                {
                    if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                    {
                        Utility.Helper.ValidateForUniqueNameInObject(variableNames, e.Variable);
                        Utility.Helper.ValidateForUniqueNameInObject(tableNames, e.TableName);
                        Utility.Helper.ValidateForUniqueNameInObject(structureNames, e.StructureName);
                    }
                });
            }
            catch (Exception ex)
            {
                ShowError(string.Format("Name {0} is more than once defined.\n\nPlease provide an unique value as variable, structure and table names.", ex.Message));
                return false;
            }

            // A passed export fails when its names would be invalid or reserved: if Name is not a
            // valid identifier, Variable and StructureName must both be non-empty valid
            // identifiers; a reserved Name with an empty Variable fails; a reserved Variable or
            // StructureName fails.
            if (this.Function.Exports.Exists(e =>
            {
                // Set for every export visited, passed or not; only the value from the export that
                // makes Exists return true is used afterwards.
                name = e.Name;
                if (Convert.ToBoolean(e.Passed))
                {
                    if (!Utility.Helper.IsValidIdentifier(e.Name))
                    {
                        if (String.IsNullOrEmpty(e.Variable) || !Utility.Helper.IsValidIdentifier(e.Variable)) return true;
                        if (String.IsNullOrEmpty(e.StructureName) || !Utility.Helper.IsValidIdentifier(e.StructureName)) return true;
                    }

                    if (String.IsNullOrEmpty(e.Variable) && Utility.Helper.IsReservedName(e.Name)) return true;

                    if (Utility.Helper.IsReservedName(e.Variable) || Utility.Helper.IsReservedName(e.StructureName)) return true;

                    // Field names and model collisions are checked here only when ReuseClasses is
                    // false.
                    if (!ReuseClasses && e.DataType == "STRUCTURE")
                    {
                        if (!ValidateForValidStructureFields(e.StructureFields)) return true;

                        if (String.IsNullOrEmpty(e.StructureName))
                        {
                            // With no explicit StructureName the name checked is Name plus
                            // "Structure", e.g. "ADDR" gives "ADDRStructure".
                            if (definiiton.ExistsObjectWithIdenticalName(e.Name + "Structure"))
                            {
                                type = "STRUCTUREALREADYINUSE";
                                return true;
                            }
                        }
                        else if (definiiton.ExistsObjectWithIdenticalName(e.StructureName))
                        {
                            type = "STRUCTUREALREADYINUSE";
                            return true;
                        }
                    }
                }

                return false;
            }))
            {
                this.Tabs.SelectedIndex = ExportsViewPageIndex;
                // type picks the message: STRUCTUREALREADYINUSE for a model name collision,
                // otherwise the invalid-or-reserved names message.
                if (type == "STRUCTUREALREADYINUSE")
                {
                    this.ShowError(string.Format("Structure name for selected export parameter {0} is already in use by another object definition.\n\nPlease provide an unique value as structure name.", name));
                }
                else
                {
                    this.ShowError(string.Format("Selected export parameter {0} will generate invalid or reserved names as variable or structure name in context code.\n\nPlease provide unique values as variable and structure name.", name));
                }
                return false;
            }

            // Imports follow the export rules but are checked when either returned or passed.
            if (this.Function.Imports.Exists(e =>
            {
                name = e.Name;
                if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                {
                    if (!Utility.Helper.IsValidIdentifier(e.Name))
                    {
                        if (String.IsNullOrEmpty(e.Variable) || !Utility.Helper.IsValidIdentifier(e.Variable)) return true;
                        if (String.IsNullOrEmpty(e.StructureName) || !Utility.Helper.IsValidIdentifier(e.StructureName)) return true;
                    }

                    if (String.IsNullOrEmpty(e.Variable) && Utility.Helper.IsReservedName(e.Name)) return true;

                    if (Utility.Helper.IsReservedName(e.Variable) || Utility.Helper.IsReservedName(e.StructureName)) return true;

                    if (!ReuseClasses && e.DataType == "STRUCTURE")
                    {
                        if (!ValidateForValidStructureFields(e.StructureFields)) return true;

                        if (String.IsNullOrEmpty(e.StructureName))
                        {
                            if (definiiton.ExistsObjectWithIdenticalName(e.Name + "Structure"))
                            {
                                type = "STRUCTUREALREADYINUSE";
                                return true;
                            }
                        }
                        else if (definiiton.ExistsObjectWithIdenticalName(e.StructureName))
                        {
                            type = "STRUCTUREALREADYINUSE";
                            return true;
                        }
                    }
                }

                return false;
            }))
            {
                this.Tabs.SelectedIndex = ImportsViewPageIndex;
                if (type == "STRUCTUREALREADYINUSE")
                {
                    this.ShowError(string.Format("Structure name for selected import parameter {0} is already in use by another object definition.\n\nPlease provide an unique value as structure name.", name));
                }
                else
                {
                    this.ShowError(string.Format("Selected import parameter {0} will generate invalid or reserved names as variable or structure name in context code.\n\nPlease provide unique values as variable and structure name.", name));
                }
                return false;
            }

            // Changing parameters follow the export rules, with the field check placed outside the
            // ReuseClasses test.
            if (this.Function.Changings.Exists(e =>
            {
                name = e.Name;
                if (Convert.ToBoolean(e.Passed))
                {
                    if (!Utility.Helper.IsValidIdentifier(e.Name))
                    {
                        if (String.IsNullOrEmpty(e.Variable) || !Utility.Helper.IsValidIdentifier(e.Variable)) return true;
                        if (String.IsNullOrEmpty(e.StructureName) || !Utility.Helper.IsValidIdentifier(e.StructureName)) return true;
                    }

                    if (String.IsNullOrEmpty(e.Variable) && Utility.Helper.IsReservedName(e.Name)) return true;

                    if (Utility.Helper.IsReservedName(e.Variable) || Utility.Helper.IsReservedName(e.StructureName)) return true;

                    // Unlike exports and imports, changing parameters check their structure fields
                    // regardless of ReuseClasses. A null StructureFields list is not checked.
                    if (e.StructureFields != null && !ValidateForValidStructureFields(e.StructureFields)) return true;

                    if (!ReuseClasses && e.DataType == "STRUCTURE")
                    {
                        if (String.IsNullOrEmpty(e.StructureName))
                        {
                            if (definiiton.ExistsObjectWithIdenticalName(e.Name + "Structure"))
                            {
                                type = "STRUCTUREALREADYINUSE";
                                return true;
                            }
                        }
                        else if (definiiton.ExistsObjectWithIdenticalName(e.StructureName))
                        {
                            type = "STRUCTUREALREADYINUSE";
                            return true;
                        }
                    }
                }

                return false;
            }))
            {
                this.Tabs.SelectedIndex = ChangingViewPageIndex;
                if (type == "STRUCTUREALREADYINUSE")
                {
                    this.ShowError(string.Format("Structure name for selected changing parameter {0} is already in use by another object definition.\n\nPlease provide an unique value as structure name.", name));
                }
                else
                {
                    this.ShowError(string.Format("Selected changing parameter {0} will generate invalid or reserved names as variable or structure name in context code.\n\nPlease provide unique values as variable and structure name.", name));
                }
                return false;
            }

            // Tables are checked when returned or passed and also need a valid TableName when Name
            // is not a valid identifier.
            if (this.Function.Tables.Exists(e =>
            {
                name = e.Name;
                if (Convert.ToBoolean(e.Returned) || Convert.ToBoolean(e.Passed))
                {
                    if (!Utility.Helper.IsValidIdentifier(e.Name))
                    {
                        if (String.IsNullOrEmpty(e.Variable) || !Utility.Helper.IsValidIdentifier(e.Variable)) return true;
                        if (String.IsNullOrEmpty(e.TableName) || !Utility.Helper.IsValidIdentifier(e.TableName)) return true;
                        if (String.IsNullOrEmpty(e.StructureName) || !Utility.Helper.IsValidIdentifier(e.StructureName)) return true;
                    }

                    if (Utility.Helper.IsReservedName(e.Variable) || 
                        Utility.Helper.IsReservedName(e.TableName) ||
                        Utility.Helper.IsReservedName(e.StructureName)) return true;

                    // Field names of each table checked here are validated whatever ReuseClasses
                    // is.
                    if (!ValidateForValidStructureFields(e.StructureFields)) return true;

                    if (!ReuseClasses)
                    {
                        if (String.IsNullOrEmpty(e.TableName))
                        {
                            // The default table name is Name plus "Table"; the table name is
                            // tested before the structure name, so a table where both clash
                            // reports TABLEALREADYINUSE.
                            if (definiiton.ExistsObjectWithIdenticalName(e.Name + "Table"))
                            {
                                type = "TABLEALREADYINUSE";
                                return true;
                            }
                        }
                        else if (definiiton.ExistsObjectWithIdenticalName(e.TableName))
                        {
                            type = "TABLEALREADYINUSE";
                            return true;
                        }

                        if (String.IsNullOrEmpty(e.StructureName))
                        {
                            if (definiiton.ExistsObjectWithIdenticalName(e.Name + "Structure"))
                            {
                                type = "STRUCTUREALREADYINUSE";
                                return true;
                            }
                        }
                        else if (definiiton.ExistsObjectWithIdenticalName(e.StructureName))
                        {
                            type = "STRUCTUREALREADYINUSE";
                            return true;
                        }
                    }

                }

                return false;

            }))
            {
                this.Tabs.SelectedIndex = TablesViewPageIndex;
                // Three messages: table name collision, structure name collision, or invalid or
                // reserved names.
                if (type == "TABLEALREADYINUSE")
                {
                    this.ShowError(string.Format("Table name for selected table parameter {0} is already in use by another object definition.\n\nPlease provide an unique value as table name.", name));
                }
                else if (type == "STRUCTUREALREADYINUSE")
                {
                    this.ShowError(string.Format("Structure name for selected table parameter {0} is already in use by another object definition.\n\nPlease provide an unique value as structure name.", name));
                }
                else
                {
                    this.ShowError(string.Format("Selected table parameter {0} will generate invalid or reserved names as variable, table or structure name in context code.\n\nPlease provide unique values as variable, table and structure name.", name));
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false at the first field that is not skipped and whose name in use, Property
        /// when set and Name otherwise, is not a valid identifier or is reserved; an empty list
        /// returns true.
        /// </summary>
        private Boolean ValidateForValidStructureFields(List<StructureFieldDefinition> fields)
        {
            foreach (var field in fields)
            {
                // Skip is a string flag read with Convert.ToBoolean; skipped fields are not
                // checked.
                if (Convert.ToBoolean(field.Skip)) continue;

                if (String.IsNullOrEmpty(field.Property))
                {
                    if (!Utility.Helper.IsValidIdentifier(field.Name) || Utility.Helper.IsReservedName(field.Name))
                        return false;
                }
                else if (!Utility.Helper.IsValidIdentifier(field.Property) || Utility.Helper.IsReservedName(field.Property))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when no field that is not skipped has a reserved name in use or repeats one
        /// already seen.
        /// </summary>
        private Boolean ValidateForUniqueNameInFields(List<StructureFieldDefinition> fields)
        {
            String name;
            var fieldNames = new List<String>();

            // fieldNames collects the upper-cased names seen so far, and Exists stops at the first
            // field that returns true.
            return !fields.Exists(e =>
            {
                if (!Convert.ToBoolean(e.Skip))
                {
                    if (string.IsNullOrEmpty(e.Property))
                    {
                        // Names are compared upper-cased, so a Property "City" and another field
                        // named "city" with no Property both give "CITY", and the second one makes
                        // Exists return true.
                        name = e.Name.ToUpper();
                    }
                    else
                    {
                        name = e.Property.ToUpper();
                    }

                    // The reserved-name test is made on the upper-cased name.
                    if (Utility.Helper.IsReservedName(name))
                    {
                        return true;
                    }

                    if (fieldNames.Contains(name))
                    {
                        return true;
                    }

                    fieldNames.Add(name);
                }

                return false;
            });
        }

        /// <summary>
        /// Supplies the grids' data through the ObjectDataSource and holds the wizard so GetData
        /// can read its cached Function.
        /// </summary>
        private class ViewsDataManager
        {
            private FunctionWizard wizard;
	
            public ViewsDataManager(FunctionWizard wizard)
	        {
                this.wizard = wizard;
	        }

            /// <summary>
            /// Returns the function's own lists, so bound rows share indexes with the lists the
            /// Save methods update.
            /// </summary>
            public IEnumerable GetData(Int32 type)
            {
                // An empty list, not null: the data source would bind null as one row.
                if (wizard.Function == null)
                    return new object[0];

                switch (type)
                {
                    case ExportsViewPageIndex: 
                        return wizard.Function.Exports;

                    case ImportsViewPageIndex: 
                        return wizard.Function.Imports;

                    case ChangingViewPageIndex: 
                        return wizard.Function.Changings;

                    case TablesViewPageIndex: 
                        return wizard.Function.Tables;

                    default: 
                        // Any index other than the four view constants returns null.
                        return null;
                }
            }
        }
    }
}
