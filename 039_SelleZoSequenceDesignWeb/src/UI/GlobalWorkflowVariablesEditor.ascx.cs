/*
 * Edits the global variables of a workflow in a grid, keeping the working list in ViewState and
 * rebuilding the grid from it on each change. On the first read, the list is built from the
 * workflow's global variables, matched by name against the global variable definitions.
 * RowDataBound copies each item into its row's controls and hidden fields. On postback,
 * EnsureDataSource copies the row controls back into the list by index before an add or a delete
 * changes it, and then rebinds. Source expressions are set through a modal wizard whose client
 * callback writes into each row's source text box, and three server validators check caption, type
 * and definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Diagnostics;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.WorkflowModel;
using System.Data;
using WorkflowVariable = SelleZo.Sequence.WorkflowVariable;
using System.Diagnostics;
using TextBox = System.Web.UI.WebControls.TextBox;
using Label = System.Web.UI.WebControls.Label;
using CheckBox = System.Web.UI.WebControls.CheckBox;
using Button = System.Web.UI.WebControls.Button;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Editor for Global Workflow Variables.
    /// </summary>
    public partial class GlobalWorkflowVariablesEditor : WorkflowVariablesDesignerView
    {
        #region ItemTemplate (Private Class)

        /// <summary>
        /// Class used only for defining Item Template of RadComboBox in GlobalWorkflowVariablesEditor.
        /// </summary>
        private class ItemTemplate : ITemplate
        {
            /// <summary>
            /// Builds each dropdown item as a one-row table: a name cell that also holds hidden
            /// alias and size fields, and a type cell. The item's Value and "Size" attribute come
            /// from OnGlobalWorkflowVariablesItemsRequested.
            /// </summary>
            void ITemplate.InstantiateIn(Control container)
            {
                // The as-cast yields null when the container is not a RadComboBoxItem.
                RadComboBoxItem item = container as RadComboBoxItem;
                Table table = new Table();
                // The 300 and 80 pixel cells add up to the 380 pixel table, and HeaderTemplate
                // uses the same widths, so the header columns line up with the item columns.
                table.Width = Unit.Pixel(380);
                table.CellSpacing = table.CellPadding = 0;
                TableRow tableRow = new TableRow();

                TableCell nameCell = new TableCell();
                nameCell.Width = Unit.Pixel(300);
                Label labelName = new Label();
                labelName.Width = Unit.Pixel(300);
                labelName.ID = "lblName";
                labelName.SkinID = "SecondaryInstructionTextOverflow";
                // The item text is HTML-encoded before it becomes the label's Text, which the
                // label writes out as markup.
                labelName.Text = AntiXss.HtmlEncode(item.Text);
                nameCell.Controls.Add(labelName);
                HiddenField aliasField = new HiddenField();
                aliasField.ID = "hfAlias";
                aliasField.Value = item.Value;
                nameCell.Controls.Add(aliasField);
                HiddenField sizeField = new HiddenField();
                sizeField.ID = "hfSize";
                // Holds an empty string when the global variable has no size.
                sizeField.Value = item.Attributes["Size"];
                nameCell.Controls.Add(sizeField);
                tableRow.Cells.Add(nameCell);

                TableCell typeCell = new TableCell();
                typeCell.Width = Unit.Pixel(80);
                Label labelType = new Label();
                labelType.ID = "lblType";
                labelType.Width = Unit.Pixel(80);
                labelType.SkinID = "SecondaryInstructionTextOverflow";
                // Only the short type name is shown, so "System.String" appears as "String".
                labelType.Text = AntiXss.HtmlEncode(Type.GetType(item.Attributes["Type"]).Name);
                typeCell.Controls.Add(labelType);
                tableRow.Cells.Add(typeCell);

                table.Rows.Add(tableRow);
                container.Controls.Add(table);
            }
        }
        #endregion ItemTemplate

        #region HeaderTemplate (Private Class)

        /// <summary>
        /// Class used only for defining Header Template of RadComboBox in GlobalWorkflowVariablesEditor.
        /// </summary>
        private class HeaderTemplate : ITemplate
        {
            /// <summary>
            /// Builds the dropdown header with the same 380/300/80 pixel layout as ItemTemplate, so
            /// its "Name" and "Type" captions sit over the item columns.
            /// </summary>
            void ITemplate.InstantiateIn(Control container)
            {
                Table table = new Table();
                table.Width = Unit.Pixel(380);
                table.CellSpacing = table.CellPadding = 0;
                TableRow tableRow = new TableRow();

                TableCell nameCell = new TableCell();
                nameCell.Width = Unit.Pixel(300);
                nameCell.Text = "Name";
                tableRow.Cells.Add(nameCell);

                TableCell typeCell = new TableCell();
                typeCell.Width = Unit.Pixel(80);
                typeCell.Text = "Type";
                tableRow.Cells.Add(typeCell);
               
                table.Rows.Add(tableRow);
                container.Controls.Add(table);
            }

        }
        #endregion HeaderTemplate

        /// <summary>
        /// Accesses the collection of variables stored in the UI.
        /// </summary>
        internal override List<WorkflowVariableDataItem> WorkflowVariables
        {
            get
            {
                // The list is built once and then stored in ViewState, so later reads and
                // postbacks reuse the same instances that EnsureDataSource edits in place.
                List<WorkflowVariableDataItem> result = ViewState["WorkfowVariables"] as List<WorkflowVariableDataItem>;

                if (result == null)
                {
                    result = new List<WorkflowVariableDataItem>();
                    WorkflowVariableDataItem variable = null;
                    // If the service returns another type, the as-cast gives null, and every
                    // variable keeps its own alias and type.
                    GlobalWorkflowVariableDefinition globalVariableDefinitions = Host.GetService<IWorkflowDefinitionService>().GlobalVariables as GlobalWorkflowVariableDefinition;

                    foreach (WorkflowVariable workflowVariable in this.Workflow.Variables.Where(v => v.IsGlobal))
                    {
                        WorkflowVariable definition = null;
                        if(globalVariableDefinitions != null)
                        {
                            // Names are matched case-insensitively, and the first match wins.
                            definition = globalVariableDefinitions.Items.FirstOrDefault(g => g.Name.Equals(workflowVariable.Name, StringComparison.OrdinalIgnoreCase));
                        }

                        // A matching definition replaces the alias with the definition's Name and
                        // the type with its Type. A null Name or Alias becomes an empty string and
                        // a null Type becomes object. UsingMax follows the workflow's own type: a
                        // string with Size null gives true, and a string with Size 50 gives false.
                        variable = new WorkflowVariableDataItem()
                        {
                            Name = workflowVariable.Name ?? string.Empty,
                            Alias = (definition == null) ? workflowVariable.Alias ?? string.Empty : definition.Name,
                            SourceValue = ToStringUtil(workflowVariable.SourceValue),
                            Type = (definition == null) ? workflowVariable.Type ?? typeof(object) : definition.Type,
                            IsGlobal = workflowVariable.IsGlobal,
                            IsVisible = workflowVariable.IsVisible,
                            Size = workflowVariable.Size,
                            UsingMax = (workflowVariable.Type == typeof(string)) && !workflowVariable.Size.HasValue
                        };

                        result.Add(variable);
                    }

                    ViewState["WorkfowVariables"] = result;
                }

                return result;
            }
            set
            {
                ViewState["WorkfowVariables"] = value;
            }
        }
        /// <summary>
        /// The same namespace serves the GlobalVariables query and the data model that
        /// OnDataContextManagerCreating loads.
        /// </summary>
        private const string EntityNamespace = "sys:System";

        /// <summary>
        /// Each read runs the "GlobalVariables" query in a new data context and maps each name to
        /// its type name and optional size. Nothing is cached, so each caller, including
        /// RowDataBound per row, pays for a query. ToDictionary throws when two rows share a name.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, int?>> Variables
        {
            get
            {
                // ToDictionary runs the query at once, so the data is read before the using block
                // disposes the context.
                using (var dataContext = DataContextManager.CreateDataContext(EntityNamespace, this))
                {
                    var variables = dataContext.ExecuteDataQuery("GlobalVariables", new object[] { })
                                               .OrderBy(v => v.Field<string>("Name"))
                                               .ToDictionary(k => k.Field<string>("Name"), v => new KeyValuePair<string, int?>(v.Field<string>("Type"), v.Field<int?>("Size")));

                    return variables;
                }
            }
        }

        #region EnsureDataSource

        /// <summary>
        /// Copies the posted values of grid row i into WorkflowVariables[i], and then rebinds. The
        /// indexes line up because the grid was bound from this list. Callers must run this before
        /// changing the list, or a rebind would drop the user's unsaved input.
        /// </summary>
        internal override void EnsureDataSource()
        {
            GridViewRowCollection rows = grdWorkflowVariables.Rows;

            for (int i = 0; i < rows.Count; i++)
            {
                ComboBox cmbGlobalWorkflowVariables = rows[i].FindControl<ComboBox>("cmbGlobalWorkflowVariables");
                TextBox txtVariableSource = rows[i].FindControl<TextBox>("txtVariableSource");
                CheckBox chkIsVariableVisible = rows[i].FindControl<CheckBox>("chkIsVariableVisible");
                HiddenField hfType = rows[i].FindControl<HiddenField>("hfType");
                HiddenField hfAlias = rows[i].FindControl<HiddenField>("hfAlias");
                HiddenField hfSize = rows[i].FindControl<HiddenField>("hfSize");
                WorkflowVariableDataItem variable = WorkflowVariables[i];

                // With no selected item, the typed text is used and the "?" markers added by
                // RowDataBound are stripped, so "?Foo?" becomes "Foo".
                variable.Name = string.IsNullOrEmpty(cmbGlobalWorkflowVariables.SelectedValue) ? cmbGlobalWorkflowVariables.Text.Trim('?') : cmbGlobalWorkflowVariables.SelectedValue;
                variable.Alias = hfAlias.Value;
                variable.SourceValue = txtVariableSource.Text;
                // hfType holds the short display name that RowDataBound set, or whatever the
                // client wrote there.
                variable.Type = TypeNameToType(hfType.Value);
                variable.IsGlobal = true;
                variable.IsVisible = chkIsVariableVisible.Checked;
                // Size is reset and set only when hfSize parses as an integer. An empty hfSize
                // leaves null, which makes a string variable UsingMax.
                variable.Size = null;
                int size;
                if (Int32.TryParse(hfSize.Value, out size))
                {
                    variable.Size = size;
                }
                variable.UsingMax = (variable.Type == typeof(string)) && !variable.Size.HasValue;
            }

            // Rebinding regenerates the rows from the updated list, including any item added after
            // the last bind.
            BindData();
        }
        #endregion EnsureDataSource

        #region OnLoad

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Only the first request initialises the UI, and postbacks rely on the ViewState list.
            if (!IsPostBack)
            {
                InitUI(true);
            }
        }
        #endregion OnLoad

        #region OnPreRender

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(lnkAddNewVariable);
            base.OnPreRender(e);
        }
        #endregion OnPreRender

        #region Render

        /// <summary>
        /// ReadOnly is set here, after view state has been saved, so it shows in the output but is
        /// not persisted. On postback the box still accepts the value that the wizard callback
        /// wrote on the client.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            foreach(GridViewRow row in grdWorkflowVariables.Rows)
            {
                TextBox txtVariableSource = row.FindControl<TextBox>("txtVariableSource");
                txtVariableSource.ReadOnly = true;
            }

            base.Render(writer);
        }
        #endregion Render

        #region GridView Function Events

        #region OnDataContextManagerCreating

        /// <summary>
        /// Gives the data manager a table-based context manager over the model for EntityNamespace.
        /// </summary>
        protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            EntityDataModel table = Host.GetService<IEntityDataModelService>().GetDataModel(EntityNamespace);
            e.DataContextManager = new TableDataContextManager(table, Host);
        }
        #endregion OnDataContextManagerCreating

        #region BindData

        /// <summary>
        /// Binds the data to the UI.
        /// </summary>
        override protected void BindData()
        {
            // Binding straight to the list keeps grid row index equal to list index, which
            // EnsureDataSource and the delete command depend on.
            this.grdWorkflowVariables.DataSource = this.WorkflowVariables;
            this.grdWorkflowVariables.DataBind();
        }
        #endregion BindData

        #region CreateExpressionOptions

        /// <summary>
        /// Creates expression options that are used for the expression editor popup.
        /// </summary>
        /// <param name="row">The row where the input is located.</param>
        /// <returns>Instance of <see cref="WorkflowExpressionWizardOptions"/>.</returns>
        override protected WorkflowExpressionWizardOptions CreateExpressionOptions(GridViewRow row)
        {
            TextBox txtVariableSource = row.FindControl<TextBox>("txtVariableSource");
            Label lblType = row.FindControl<Label>("lblType");
            HiddenField hfType = row.FindControl<HiddenField>("hfType");
            // DataItem is set only during data binding, so this method works when called from
            // RowDataBound.
            WorkflowVariableDataItem item = (WorkflowVariableDataItem)row.DataItem;

            WorkflowExpressionWizardOptions expressionOptions = new WorkflowExpressionWizardOptions(this, this.Workflow, null)
            {
                CancelPostBack = true,
                PageTitle = "Workflow Variable Source Expression",
                WizardTitle = "Workflow Variable Source Expression",
                ExpressionFormat = SqExpressionFormat.String,
                Url = "~/Web/UI/WorkflowVariableSourceWizard.aspx",
                Object = txtVariableSource.Text,
                Width = Unit.Pixel(500),
                Height = Unit.Pixel(500),
            };

            // Nullable types are unwrapped, so int? sends "System.Int32". A null or object type
            // sends an empty string, leaving the expression untyped.
            if (item.Type != null && item.Type != typeof(object))
            {
                expressionOptions.ExpressionClrType = TypeUtil.GetNonNullableType(item.Type).FullName;
            }
            else
            {
                expressionOptions.ExpressionClrType = string.Empty;
            }

            expressionOptions.ValidateOnClose = true;
            expressionOptions.ValidateEmptyExpression = true;

            // An empty result clears the source box. Otherwise the result is split on "|" and its
            // first part, the expression, is written into the box. The callback always returns
            // false.
            expressionOptions.ClientCallback = @"
function(val)
{
	if (val != undefined) 
	{
		if (val == """")
		{
			" + txtVariableSource.ClientID + @".value = """";
		}
		else
		{
			var array = val.split(""|"");
			var expr = array[0];
			var type = array[1];
			var setVariableType = array[2];

			" + txtVariableSource.ClientID + @".value = expr;

			} 
	}

	return false;
}
";

            // Before the dialog opens, the exprClrType parameter is switched from the type bound
            // at render time to the current hfType value; for example "exprClrType=String&"
            // becomes "exprClrType=Int32&". The current expression is then appended as exprValue
            // and also copied into the client object control.
            expressionOptions.ClientUrlModifier = "function(url) {var lbl = $(\"" + lblType.ClientID
                                                + "\"); var hfType = $(\"" + hfType.ClientID
                                                + "\"); var txt = " + txtVariableSource.ClientID
                                                + "; var initialValue = lbl.attr(\"initialValue\");"
                                                + "var currentValue = hfType.val();"
                                                + "url = url.replace(\"exprClrType=\" + encodeURI(initialValue) + \"&\",\"exprClrType=\" + encodeURI(currentValue) + \"&\");"
                                                + "url += '&exprValue=' + encodeURI(txt.value);"
                                                + "document.getElementById(\"" + expressionOptions.ClientObjectControl
                                                + "\").value = document.getElementById(\"" + txtVariableSource.ClientID + "\").value; return url; }";

            return expressionOptions;
        }
        #endregion CreateExpressionOptions

        #region OnVariableCaptionServerValidate

        /// <summary>
        /// Fails only for a null or empty caption, and skips the check entirely when the variable
        /// collection is empty.
        /// </summary>
        protected void OnVariableCaptionServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.IsEmptyVariableCollection)
            {
                return;
            }

            try
            {
                // An exception is logged, and args.IsValid keeps its incoming value.
                if (string.IsNullOrEmpty(args.Value))
                {
                    args.IsValid = false;
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message);
                DiagnosticUtility.Designtime.TraceEvent(TraceEventType.Error, ex.Message);
            }
        }
        #endregion OnVariableCaptionServerValidate

        #region OnVariableTypeServerValidate

        /// <summary>
        /// Validator of variable type.
        /// </summary>
        protected void OnVariableTypeServerValidate(object source, ServerValidateEventArgs args)
        {
            CustomValidator validator = (CustomValidator)source;

            try
            {
                ComboBox cmbGlobalVariables = validator.NamingContainer.FindControl<ComboBox>("cmbGlobalWorkflowVariables");
                TextBox txtVariableSource = validator.NamingContainer.FindControl<TextBox>("txtVariableSource");
                HiddenField hfType = validator.NamingContainer.FindControl<HiddenField>("hfType");

                // An empty source passes, since there is no expression to type-check.
                if (txtVariableSource.Text == string.Empty)
                {
                    return;
                }

                SqExpression expression = SqExpression.Object(txtVariableSource.Text);
                // The expression is parsed with the workflow as its argument, and its body type,
                // with nullability removed, is compared with the row's declared type.
                Type exprType = TypeUtil.GetNonNullableType(expression.Parse(new object[] { Workflow }).Body.Type);
                Type variableType = TypeNameToType(hfType.Value);

                // The message is set before the result so that it is in place if the conversion
                // check fails.
                validator.ErrorMessage = string.Format("A type mismatch exists for the defined variable '{0}'.", cmbGlobalVariables.Text);
                args.IsValid = this.IsTypeConvertibleToOtherType(exprType, variableType);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message);
                DiagnosticUtility.Designtime.TraceEvent(TraceEventType.Error, ex.Message);
            }
        }

        #endregion OnVariableTypeServerValidate

        #region OnGridViewParameters_RowDataBound

        protected void grdWorkflowVariables_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows have no data item and are skipped.
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            WorkflowVariableDataItem variable = (WorkflowVariableDataItem)e.Row.DataItem;

            ComboBox cmbGlobalWorkflowVariables = e.Row.FindControl<ComboBox>("cmbGlobalWorkflowVariables");
            // The templates are assigned per row, so every row's dropdown renders the two-column
            // layout.
            cmbGlobalWorkflowVariables.ItemTemplate = new ItemTemplate();
            cmbGlobalWorkflowVariables.HeaderTemplate = new HeaderTemplate();
            TextBox txtVariableSource = e.Row.FindControl<TextBox>("txtVariableSource");
            Button btnEdit = e.Row.FindControl<Button>("btnEdit");
            ImageButton btnDelete = e.Row.FindControl<ImageButton>("btnDelete");
            CheckBox chkIsVariableVisible = e.Row.FindControl<CheckBox>("chkIsVariableVisible");
            Label lblType = e.Row.FindControl<Label>("lblType");
            HiddenField hfType = e.Row.FindControl<HiddenField>("hfType");
            HiddenField hfAlias = e.Row.FindControl<HiddenField>("hfAlias");
            HiddenField hfSize = e.Row.FindControl<HiddenField>("hfSize");
            Label lblSize = e.Row.FindControl<Label>("lblSize");
            CheckBox chkUsingMax = e.Row.FindControl<CheckBox>("chkUseMaxLength");

            // The type name from VariableTypeToString is resolved and reduced to its short name,
            // for example "Int32".
            string variableDiplayType = Type.GetType(this.VariableTypeToString(variable)).Name;

            // A name missing from the GlobalVariables query shows as "?Name?". EnsureDataSource
            // and OnGlobalVariableDefinitionServerValidate strip these marks again. An empty name
            // shows as is.
            if (!Variables.ContainsKey(variable.Name) && !string.IsNullOrEmpty(variable.Name))
            {
                cmbGlobalWorkflowVariables.Text = "?" + variable.Name + "?";
            }
            else
            {
                cmbGlobalWorkflowVariables.Text = variable.Name;
            }

            hfAlias.Value = variable.Alias;
            txtVariableSource.Text = variable.SourceValue;
            lblType.Text = variableDiplayType;
            // The bound type is stored as an attribute, so the client URL modifier can tell
            // whether hfType has changed since rendering.
            lblType.Attributes.Add("initialValue", variableDiplayType);
            hfType.Value = lblType.Text;
            chkIsVariableVisible.Checked = variable.IsVisible;
            string size;
            // The size goes to both the label and the hidden field, and is empty when there is
            // none; EnsureDataSource parses the hidden field back.
            lblSize.Text = size = variable.Size.HasValue ? variable.Size.Value.ToString() : String.Empty;
            hfSize.Value = size;
            chkUsingMax.Checked = variable.UsingMax;
            // The row index lets RowCommand remove the matching list item.
            btnDelete.CommandArgument = e.Row.RowIndex.ToString();
            btnEdit.CommandArgument = e.Row.RowIndex.ToString();
            // The edit button opens the expression wizard on the client with the options built for
            // this row.
            btnEdit.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(this.CreateExpressionOptions(e.Row));
        }
        #endregion OnGridViewParameters_RowDataBound

        #region OnGridViewParameters_RowCommand

        protected void grdWorkflowVariables_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteVariable")
            {
                // All rows are saved first, so edits in the remaining rows survive the removal and
                // rebind.
                EnsureDataSource();
                this.WorkflowVariables.RemoveAt(Convert.ToInt32(e.CommandArgument));
                // Deleting the last variable leaves one blank row, so the grid never becomes
                // empty.
                if (this.WorkflowVariables.Count == 0)
                {
                    this.WorkflowVariables.Add(NewWorkflowVariableDataItem(true));
                }
                BindData();
            }

        }
        #endregion OnGridViewParameters_RowCommand

        #endregion GridView Function Events

        #region OnAddNewVariable_Click

        /// <summary>
        /// Click event for Add New Variable link.
        /// </summary>
        protected void lnkAddNewVariable_Click(object sender, EventArgs e)
        {
            // The "Unique" group is checked only when the page is already valid. An invalid page
            // ends the handler without adding a row.
            if (Page.IsValid)
            {
			    Page.Validate("Unique");
            }
            else
            {
                return;
            }

            if (Page.IsValid)
            {
                WorkflowVariableDataItem newVariable = NewWorkflowVariableDataItem(true);
                // The new item is added before EnsureDataSource, whose loop covers only the
                // existing rows. The new item keeps its defaults and gets its row from the rebind.
                this.WorkflowVariables.Add(newVariable);
                this.EnsureDataSource();

                // After the rebind, the last row belongs to the new variable, so its dropdown
                // receives focus.
                ComboBox cmbGlobalWorkflowVariables = grdWorkflowVariables.Rows[grdWorkflowVariables.Rows.Count - 1].FindControl<ComboBox>("cmbGlobalWorkflowVariables");
                cmbGlobalWorkflowVariables.Focus();
            }
        }
        #endregion OnAddNewVariable_Click
		
        #region OnGlobalVariablesItemsRequested

        /// <summary>
        /// Loads the dropdown on demand with one item per query row: the name as text and value,
        /// plus Type and Size attributes that ItemTemplate reads.
        /// </summary>
        protected void OnGlobalWorkflowVariablesItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            ComboBox cmbGlobalWorkflowVariables = sender as ComboBox;

            foreach (KeyValuePair<string, KeyValuePair<string, int?>> globalVariable in this.Variables)
            {
                RadComboBoxItem newGlobalVariable = new RadComboBoxItem();
                newGlobalVariable.Value = globalVariable.Key;
                newGlobalVariable.Text = globalVariable.Key;
                newGlobalVariable.Attributes["Type"] = globalVariable.Value.Key;
                newGlobalVariable.Attributes["Size"] = globalVariable.Value.Value.HasValue ? globalVariable.Value.Value.Value.ToString() : String.Empty;
                cmbGlobalWorkflowVariables.Items.Add(newGlobalVariable);
            }
        }
        #endregion OnGlobalVariablesItemsRequested

        #region OnGlobalVariableDefinitionServerValidate

        protected void OnGlobalVariableDefinitionServerValidate(object source, ServerValidateEventArgs args)
        {
            IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();
            CustomValidator validator = (CustomValidator)source;
            ComboBox cmbGlobalWorkflowVariables = validator.NamingContainer.FindControl<ComboBox>("cmbGlobalWorkflowVariables");

            // The value is valid if any global definition has the same name, compared
            // case-insensitively.
            args.IsValid = ((GlobalWorkflowVariableDefinition)service.GlobalVariables).Items.Any(item => item.Name.Equals(args.Value, StringComparison.OrdinalIgnoreCase));

            if(!args.IsValid)
            {
                // The resource format string gets the combo text with its "?" markers removed.
                validator.ErrorMessage = String.Format(Rs.CmValGlobalVariableDefinitionValidationError, cmbGlobalWorkflowVariables.Text.Trim('?'));
            }
        }
        #endregion OnGlobalVariableDefinitionServerValidate
    }
}
