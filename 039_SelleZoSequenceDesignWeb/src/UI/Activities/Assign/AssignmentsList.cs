/*
 * Grid editor for the variable assignments of an assign activity. It keeps a four-column DataSet
 * in view state as the working copy between postbacks: reference, expression, type code and CLR
 * type. On the first render it builds that table from the activity and binds the grid. On later
 * postbacks the rows are rebuilt from view state, and SaveGrid copies each grid row's dropdown
 * value and expression text back into the table row with the same index. Add, delete and the
 * uniqueness check call SaveGrid before working on the table, so typed edits survive a rebind.
 * SaveTo replaces the activity's assignments with the table rows.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messages;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Assign
{
    public class AssignmentsList : ActivityDesignerView
    {
        #region Constants

        /// <summary>
        /// Names of the working table's columns. The type column holds a TypeCode stored as a byte,
        /// and clrType holds the System.Type itself; both default to Object for new or untyped
        /// rows.
        /// </summary>
        private const string expressionColumnName = "expression";
        private const string referenceColumnName = "reference";
        private const string typeColumnName = "type";
        private const string clrTypeColumnName = "clrType";

        /// <summary>
        /// Also the view-state key under which the Assignments property stores the whole DataSet.
        /// </summary>
        private const string tableName = "Assignments";

        #endregion

        #region Protected fields

        protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView AssignmentsGridView;
        protected System.Web.UI.WebControls.CustomValidator UniqueVariableNamecustomValidator;
        protected System.Web.UI.WebControls.LinkButton AddAssignmentButton;

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Rows restored from view state have no DataItem, so AssignmentsGridViewRowCreated
            // skips them. Their pickers get the runtime-argument handler here instead.
            foreach (GridViewRow row in AssignmentsGridView.Rows)
            {
                ExpressionPickerTextBox expressionPicker = row.FindControl<ExpressionPickerTextBox>("AssignmentExpressionPickerTextBox");
                expressionPicker.RetrieveRuntime += new EventHandler<RetrieveExpressionArgumentsEventArgs>(AssignmentExpressionPickerTextBox_RetrieveRuntime);
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.AddAssignmentButton);

            // Initialized makes the load from the activity happen once. Later renders show
            // whatever table is held in view state.
            if (!Initialized)
            {
                AssignActivity activity = (AssignActivity)Host.WorkflowElement;

                CreateAssignmentsTable(activity);

                Initialized = true;
                InitGrid();

            }
            base.OnPreRender(e);
        }


        private void CreateAssignmentsTable(AssignActivity activity)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(tableName);
            // Columns added by name alone are string columns; only type and clrType are given
            // explicit types.
            ds.Tables[tableName].Columns.Add(referenceColumnName);
            ds.Tables[tableName].Columns.Add(expressionColumnName);
            ds.Tables[tableName].Columns.Add(typeColumnName, typeof(byte));
            ds.Tables[tableName].Columns.Add(clrTypeColumnName, typeof(Type));

            // An activity with no assignments still gets one blank Object-typed row, so the grid
            // always shows at least one line to edit.
            if (activity.Assignments.Count > 0)
            {
                foreach (AssignExpression assign in activity.Assignments)
                {
                    DataRow row = ds.Tables[tableName].NewRow();

                    row.SetField(referenceColumnName, assign.To);
                    row.SetField(expressionColumnName, assign.Value);
                    // A reference without a type is treated as Object for both type columns.
                    if (assign.To.Type == null)
                    {
                        row.SetField(typeColumnName, (byte)TypeCode.Object);
                        row.SetField(clrTypeColumnName, typeof(Object));

                    }
                    else
                    {
                        // The TypeCode comes from the unwrapped type, but clrType keeps the
                        // original type, so GetTypeName can later add a "?" when the two differ.
                        row.SetField(typeColumnName, assign.To.Type.GetNonNullableType().TypeToTypeCode());
                        row.SetField(clrTypeColumnName, assign.To.Type);
                    }
                    ds.Tables[tableName].Rows.Add(row);
                }
            }
            else
            {
                DataRow row = ds.Tables[tableName].NewRow();

                row[expressionColumnName] = String.Empty;
                row[referenceColumnName] = String.Empty;
                row[typeColumnName] = (byte)TypeCode.Object;
                row[clrTypeColumnName] = typeof(Object);
                ds.Tables[tableName].Rows.Add(row);
            }
            // A DataSet already in view state is kept, and the table just built is then dropped.
            if (Assignments == null)
            {
                Assignments = ds;
            }

        }
        private void InitGrid()
        {
            AssignmentsGridView.DataSource = Assignments;
            AssignmentsGridView.DataBind();
        }

        /// <summary>
        /// Copies the grid into the table first, then scans references in row order and fails on
        /// the first repeat. For example, the references "a", "b", "a" fail at the third row, and
        /// two rows that both have an empty reference also count as a repeat.
        /// </summary>
        protected void OnUniqueVariableNameServerValidate(Object source, ServerValidateEventArgs args)
        {
            this.SaveGrid();
            Dictionary<string, DataRow> variableNameDic = new Dictionary<string, DataRow>();
            bool status = true;

            foreach (DataRow row in this.GetAssignments().Table.Rows)
            {
                if (variableNameDic.ContainsKey(row.Field<string>(referenceColumnName)))
                {
                    status = false;
                    break;

                }
                variableNameDic.Add(row.Field<string>(referenceColumnName), row);
            }
            args.IsValid = status;
        }

        protected void OnAddAssignmentButtonClick(object sender, EventArgs e)
        {
            // Nothing is added if any validator on the page has failed.
            if (this.Page.IsValid)
            {
                DataRow newRow = Assignments.Tables[tableName].NewRow();
                newRow.SetField(typeColumnName, (byte)TypeCode.Object);
                newRow.SetField(clrTypeColumnName, typeof(Object));
                // The new row lands after the grid's existing rows. SaveGrid below indexes only by
                // grid rows, so it updates the older rows and leaves the new one with its default
                // values.
                Assignments.Tables[tableName].Rows.Add(newRow);
                this.SaveGrid();
                this.InitGrid();
            }
        }
        protected void DeleteAssignment(object sender, EventArgs e)
        {

            // The button's parent is its cell and the cell's parent is the grid row, whose
            // RowIndex is also the table index. The grid is saved before the removal so the
            // remaining rows keep their typed values.
            int RowIndex = ((GridViewRow)((ImageButton)sender).Parent.Parent).RowIndex;
            this.SaveGrid();
            DataRow deletedRow = Assignments.Tables[tableName].Rows[RowIndex];
            Assignments.Tables[tableName].Rows.Remove(deletedRow);
            this.InitGrid();
        }



        protected void OnReferenceSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList variablesDropDown = (DropDownList)sender;
            string value = variablesDropDown.SelectedValue;
            GridViewRow currentRow = (GridViewRow)variablesDropDown.Parent.Parent;
            ExpressionPickerTextBox expPicturesTextBox = currentRow.FindControl<ExpressionPickerTextBox>("AssignmentExpressionPickerTextBox");
            ExpressionTextBoxValidator expValidator = currentRow.FindControl<ExpressionTextBoxValidator>("AssignmentExpressionTextBoxValidator");
            DataRow linkRow = Assignments.Tables[tableName].Rows[currentRow.RowIndex];
            TypeCode expType = TypeCode.Object;
            Type expClrType = typeof(Object);

            // An empty selection keeps the Object defaults. The reference column is written only
            // when the variable exists; a missing variable or any lookup error is swallowed, and
            // the row falls back to Object.
            if (!String.IsNullOrEmpty(value))
            {
                try
                {
                    WorkflowVariable variable = Host.WorkflowElement.Workflow.Variables[value];
                    if (variable == null)
                    {
                        throw ThrowUtil.WorkflowVariableDoesNotExist(value);
                    }

                    linkRow[referenceColumnName] = variablesDropDown.SelectedValue;
                    expType = variable.Type.GetNonNullableType().TypeToTypeCode();
                    expClrType = variable.Type;

                }
                catch
                {

                }

            }

            // The row gets the resolved type so a later rebind restores it. The picker and
            // validator are updated directly because this handler does not rebind. For a variable
            // whose type reads as Int32?, the message becomes "Expression of type 'Int32?'
            // expected.".
            linkRow[typeColumnName] = (byte)expType;
            linkRow[clrTypeColumnName] = expClrType;

            expPicturesTextBox.ExpressionClrType = expClrType.FullName;
            expPicturesTextBox.ExpressionType = expType;

            expValidator.ExpressionClrType = expClrType.FullName;
            expValidator.ExpressionType = expType;
            expValidator.ErrorMessage = string.Format("Expression of type '{0}' expected.", GetTypeName(expClrType));
        }

        protected void OnAssignmentExpressionPickerTextBoxTextChanged(object sender, EventArgs e)
        {
            // Writes the new text into the table row at the same index as the grid row, but only
            // while the page is valid.
            if (this.Page.IsValid)
            {
                ExpressionPickerTextBox expressionBox = (ExpressionPickerTextBox)sender;
                GridViewRow row = (GridViewRow)expressionBox.NamingContainer;
                Assignments.Tables[tableName].Rows[row.RowIndex][expressionColumnName] = expressionBox.Text;
            }
        }


        /// <summary>
        /// The activity's assignments are cleared and rebuilt, one per table row in table order.
        /// Each row becomes a variable reference by name plus an object expression built from the
        /// text. The type columns are not used here, and an empty DBNull cell becomes "" through
        /// ToString.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            this.SaveGrid();

            base.SaveTo(workflowElement);
            AssignActivity assignActivity = (AssignActivity)workflowElement;

            AssignExpressionCollection assignments = assignActivity.Assignments;
            assignments.Clear();
            DataView assignmentsEnumerator = GetAssignments();

            string referenceColName = ReferenceColumnName;
            string expressionColName = ExpressionColumnName;

            foreach (DataRow row in assignmentsEnumerator.Table.Rows)
            {
                string reference = row[referenceColName].ToString();
                string expression = row[expressionColName].ToString();
                ReferenceExpression referenceExpression = new WorkflowVariableReferenceExpression { VariableName = reference };
                AssignExpression assign = new AssignExpression { To = referenceExpression, Value = SqExpression.Object(expression) };
                assignments.Add(assign);
            }

        }
        #region Protected methods

        protected void AssignmentsGridViewRowCreated(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and other non-data rows get no per-row setup.
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            // DataItem is set only during data binding; rows rebuilt from view state restore
            // their own control state, so they are skipped here.
            if (e.Row.DataItem == null)
            {
                return;
            }
            DataRow dataRow = ((DataRowView)e.Row.DataItem).Row;
            Workflow workflow = Host.WorkflowElement.Workflow;

            PopulateVariablesDropDown(e.Row, workflow, dataRow);


            ExpressionPickerTextBox expPicturesTextBox = e.Row.FindControl<ExpressionPickerTextBox>("AssignmentExpressionPickerTextBox");
            ExpressionTextBoxValidator expValidator = e.Row.FindControl<ExpressionTextBoxValidator>("AssignmentExpressionTextBoxValidator");


            Type expClrType = (Type)dataRow[clrTypeColumnName];
            TypeCode expType = (TypeCode)((byte)dataRow[typeColumnName]);

            // The expression text is read from the view-state table at this row's index, not from
            // the DataItem.
            expPicturesTextBox.Text = Assignments.Tables[tableName].Rows[e.Row.RowIndex][expressionColumnName].ToString();
            expPicturesTextBox.RetrieveRuntime += new EventHandler<RetrieveExpressionArgumentsEventArgs>(AssignmentExpressionPickerTextBox_RetrieveRuntime);
            expPicturesTextBox.ExpressionClrType = expClrType.FullName;
            expPicturesTextBox.ExpressionType = expType;

            expValidator.ExpressionClrType = expClrType.FullName;
            expValidator.ExpressionType = expType;
            expValidator.ErrorMessage = string.Format("Expression of type '{0}' expected.", GetTypeName(expClrType));
        }

        private void PopulateVariablesDropDown(GridViewRow row, Workflow workflow, DataRow dataRow)
        {
            DropDownList ddl = row.FindControl<DropDownList>("LinkReferenceDropDownList");
            foreach (WorkflowVariable workflowVariable in workflow.Variables)
            {
                // A ListItem built from text alone uses that text as its value, so SelectedValue
                // is the variable name looked up in OnReferenceSelectedIndexChanged.
                ListItem item = new ListItem(workflowVariable.Name);
                ddl.Items.Add(item);
            }

            ddl.TrySetSelectedValue(dataRow[referenceColumnName].ToString());
        }

        private void AssignmentExpressionPickerTextBox_RetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Expression pickers receive the activity being edited as their runtime argument.
            e.RuntimeArguments = new object[] { Host.WorkflowElement };
        }

        protected void AssignmentExpressionTextBoxValidator_ParseContextCreating(object sender, EventArgs e)
        {
            ((ExpressionTextBoxValidator)sender).ParseArguments = new object[] { Host.WorkflowElement };
        }


        #endregion

        #region Private methods
        private DataView GetAssignments()
        {
            if (Assignments.Tables[tableName] != null)
            {
                return Assignments.Tables[tableName].DefaultView;
            }

            return null;
        }

        #endregion

        #region Asynx properties
        /// <summary>
        /// Shared working copy that every handler reads and edits; stored in view state under the
        /// table name.
        /// </summary>
        protected DataSet Assignments
        {
            get { return this.ViewState.Get<DataSet>(tableName); }
            set { this.ViewState.Set<DataSet>(tableName, value); }
        }
        protected string ExpressionColumnName { get { return expressionColumnName; } }

        protected string ReferenceColumnName { get { return referenceColumnName; } }
        #endregion

        #region Private methods

        /// <summary>
        /// Copies each grid row into the table row with the same index. This relies on grid rows
        /// and table rows lining up one to one, which the rebinds after each add and delete keep.
        /// </summary>
        private void SaveGrid()
        {
            foreach (GridViewRow row in AssignmentsGridView.Rows)
            {
                ExpressionPickerTextBox expressionBox = row.FindControl<ExpressionPickerTextBox>("AssignmentExpressionPickerTextBox");
                var ddLink = row.FindControl<DropDownList>("LinkReferenceDropDownList");

                Assignments.Tables[tableName].Rows[row.RowIndex][referenceColumnName] = ddLink.SelectedValue;
                Assignments.Tables[tableName].Rows[row.RowIndex][expressionColumnName] = expressionBox.Text;
            }
        }

        #endregion

        protected void ExpressionCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            CustomValidator validator = (CustomValidator)source;
            // Looks up the picker named by ControlToValidate inside the validator's own naming
            // container, which is its grid row.
            ExpressionPickerTextBox textBox = validator.NamingContainer.FindControl<ExpressionPickerTextBox>(validator.ControlToValidate);

            // ExpressionClrType holds a FullName. If Type.GetType cannot resolve it, lt is null,
            // MakeGenericMethod throws, and the catch reports the expression as invalid.
            Type lt = Type.GetType(textBox.ExpressionClrType);


            try
            {
                // Reflection calls the public generic ValidateExpression with a type argument
                // known only at run time. Any failure in lookup, construction or invocation makes
                // the result invalid.
                System.Reflection.MethodInfo mi = typeof(ExpressionPickerTextBox).GetMethod("ValidateExpression", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod);
                mi = mi.MakeGenericMethod(new Type[] { lt });
                args.IsValid = (bool)mi.Invoke(textBox, null);

            }
            catch
            {
                args.IsValid = false;
            }

            if (!args.IsValid)
            {
                // Failures are also shown through the UI service, prefixed with "- ".
                this.GetService<IUIService>().ShowError("- " + validator.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns the short name of the unwrapped type and adds "?" when unwrapping changed the
        /// type. String stays "String", while a type that unwraps to Int32 reads "Int32?".
        /// </summary>
        private string GetTypeName(Type type)
        {
            Type nonNullableType = type.GetNonNullableType();
            string typeName = nonNullableType.Name;
            if ((type != nonNullableType))
            {
                typeName += "?";
            }
            return typeName;
        }
    }
}
