/*
 * Edits a data update activity's target query and a grid of field assignments, and writes both
 * back to the activity in SaveTo. On the first load the activity's assignments are copied into a
 * view-state list. Later row edits, additions and deletions change only that list, and the grid is
 * then rebound from it. The query text is parsed to find an entity query, and that query's
 * updatable, non-system members become the selectable fields, which are also kept in view state.
 * Each row offers only fields that no other row has taken, and the add button stays enabled only
 * while unassigned fields remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataUpdateActivityDetails : ActivityDesignerView
    {
        #region Properties

        /// <summary>
        /// Fields that can be assigned, built by RetrieveTargetQueryProperties; null while the
        /// target query is empty, cannot be parsed or does not resolve to an entity query.
        /// </summary>
        private List<DataActivityQueryField> QueryFields
        {
            get { return ViewState.Get<List<DataActivityQueryField>>("QueryFields"); }
            set { ViewState.Set("QueryFields", value); }
        }

        SelleZo.Sequence.Activities.DataUpdateActivity Activity
        {
            // Casts the host's element, so this view only works when the host is editing a data
            // update activity.
            get { return (SelleZo.Sequence.Activities.DataUpdateActivity)Host.WorkflowElement; }
        }

        private List<Sequence.Activities.DataActivityQueryFieldAssignment> Assignments
        {
            // Creates and stores an empty list on first read, so callers can add to it without a
            // null check and the addition persists in view state.
            get
            {
                var assignments = ViewState.Get<List<SelleZo.Sequence.Activities.DataActivityQueryFieldAssignment>>("Assignments");
                if (assignments == null)
                {
                    assignments = new List<SelleZo.Sequence.Activities.DataActivityQueryFieldAssignment>();
                    ViewState.Set("Assignments", assignments);
                }
                return assignments;
            }
            set { ViewState.Set("Assignments", value); }
        }

        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            // The copy is taken only before initialization; on later postbacks the view-state list
            // holds the user's unsaved edits, and reloading from the activity here would discard
            // them.
            if (!Initialized)
                Assignments = Activity.QueryFieldAssignments.ToList();
        }

        protected override void OnPreRender(EventArgs e)
        {
            var activity = Activity;

            // The text box, field list and grid are filled from the activity once; afterwards they
            // are driven by postback handlers.
            if (!Initialized)
            {
                TargetQueryTextBox.Text = activity.TargetQuery == null ? string.Empty : activity.TargetQuery.ToString();

                RetrieveTargetQueryProperties();

                if (Assignments != null)
                {
                    AssignmentsGrid.DataSource = Assignments;
                    AssignmentsGrid.DataBind();
                }

                Initialized = true;
            }

            // Setting buttons URL's.
            var expressionOptions = new WorkflowExpressionWizardOptions(Page, (Workflow)activity.Parent, activity)
                                        {
                                            PageTitle = "Select Query",
                                            WizardTitle = "Query",
                                            ExpressionFormat = SqExpressionFormat.Object,
                                            CancelPostBack = false,
                                            AllowComplexTypeSelection = true
                                        };

            expressionOptions.ClientValueControl = TargetQueryTextBox.ClientID;

            TargetQueryExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(expressionOptions);

            // Adding is allowed only when fields are known, rows are fewer than fields, a query is
            // entered and no row still has an empty field name; for example, with 3 fields and 3
            // rows the button is disabled.
            bool enableAddRow = QueryFields != null 
                && AssignmentsGrid.Rows.Count < QueryFields.Count
                && !string.IsNullOrEmpty(TargetQueryTextBox.Text)
                && !AssignmentsGrid.DataKeys.Cast<DataKey>().Select(d => d["FieldName"]).Cast<String>().Any(d => d == String.Empty) ;

            AddRowButton.Enabled = enableAddRow;
            
        }

        public override void SaveTo(Activity workflowElement)
        {
            // Nothing is written when any validator on the page failed, so the activity keeps its
            // previous query and assignments.
            if (!Page.IsValid)
                return;

            var activity = (SelleZo.Sequence.Activities.DataUpdateActivity)workflowElement;

            // Validate and search entity.
            var context = SelleZo.Sequence.Expressions.Compilation.ExpressionParseContext.Create(activity);
            SqExpression targetQuery = TargetQueryTextBox.Text;
            var targetQuerySearch = targetQuery.Parse(context).Body;
            context.Scope.Find(targetQuerySearch, typeof(Activity));
            context.Scope.Find(targetQuerySearch, typeof(SelleZo.Sequence.Data.Modeling.EntityQuery));

            // The query is stored as typed; the parse and lookups above run on the same text
            // first.
            activity.TargetQuery = targetQuery;

            // Assigna parameters.
            activity.QueryFieldAssignments.Clear();
            // Rows with no field name chosen are dropped rather than saved as empty assignments.
            foreach (var assigment in Assignments.Where(a => !string.IsNullOrEmpty(a.FieldName)))
            {
                activity.QueryFieldAssignments.Add(assigment);
            }
        }

        #endregion

        #region Events

        protected void OnTargetQueryCustomValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            var activity = Activity;
            try
            {
                SqExpression targetQuery = args.Value;
                var context = SelleZo.Sequence.Expressions.Compilation.ExpressionParseContext.Create(activity);
                var targetQuerySearch = targetQuery.Parse(context).Body;
                var targetEntity = context.Scope.Find(targetQuerySearch, typeof(SelleZo.Sequence.Data.Modeling.EntityQuery)) as SelleZo.Sequence.Data.Modeling.EntityQuery;
                if (targetEntity == null)
                {
                    TargetQueryCustomValidator.ErrorMessage = "Target Query not found";
                    args.IsValid = false;
                }

                // A query without key members is rejected here; any exception thrown while parsing
                // or looking up is caught below and also marks the value invalid.
                if (targetEntity.ElementType.KeyMembers.Count == 0)
                {
                    TargetQueryCustomValidator.ErrorMessage = "The Target Query has no primary key defined";
                    args.IsValid = false;
                }
            }
            catch
            {
                args.IsValid = false;
            }
        }
                
        protected void OnQueryFieldsDropDownSelectedIndexChanged(object sender, EventArgs e)
        {
            var currentDropDown = (DropDownList)sender;
            var dataItemContainer = currentDropDown.NamingContainer as IDataItemContainer;

            // DataItemIndex matches the row's position in Assignments because the grid is always
            // bound directly to that list.
            Assignments[dataItemContainer.DataItemIndex].FieldName = currentDropDown.SelectedValue;
            // Rebinding refreshes every row's drop-down so that the newly taken field disappears
            // from the other rows.
            RebindAssignmentGrid();
        }
        
        protected void OnValueExpressionTextBoxTextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender;
            var dataItemContainer = textBox.NamingContainer as IDataItemContainer;
            // Empty text is stored as null, which the empty-value validator treats as a missing
            // value.
            Assignments[dataItemContainer.DataItemIndex].Value = String.IsNullOrEmpty(textBox.Text) ? null : textBox.Text;
        }

        protected void OnValueExpressionButtonClick(object sender, EventArgs e)
        {
        }

        protected void OnDeleteButtonClick(object sender, ImageClickEventArgs e)
        {
            // Get selected index.
            var dataItemContainer = ((Control)sender).NamingContainer as IDataItemContainer;
            if (dataItemContainer != null)
            {
                // The grid is rebound after removal so that the row indexes again line up with the
                // list.
                Assignments.RemoveAt(dataItemContainer.DataItemIndex);
                RebindAssignmentGrid();
            }
        }

        protected void OnAssignmentsGridRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var activity = Activity;
                var assignment = (SelleZo.Sequence.Activities.DataActivityQueryFieldAssignment)e.Row.DataItem;

                // Search controls
                var queryFieldsDropDown = e.Row.FindControl<DropDownList>("QueryFieldsDropDown");
                var valueExpressionTextBox = e.Row.FindControl<TextBox>("ValueExpressionTextBox");
                var valueExpressionButton = e.Row.FindControl<Button>("ValueExpressionButton");

                if (QueryFields != null && QueryFields.Count > 0)
                {
                    // Shows fields not used by any assignment plus this row's own field, sorted by
                    // display name; with fields A, B and C and rows using A and B, the row holding
                    // B lists B and C.
                    queryFieldsDropDown.DataSource = QueryFields
                        .Where(qf => !Assignments.Any(a => a.FieldName == qf.DataSourceName) || qf.DataSourceName == assignment.FieldName)
                        .OrderBy(qf => qf.Name);

                    queryFieldsDropDown.DataBind();
                    string fieldName = assignment.FieldName ?? String.Empty;

                    // When the row's field is not among the listed fields, a "?name?" placeholder
                    // is put first and selected so that the stored value stays visible.
                    if (!queryFieldsDropDown.TrySetSelectedValue(fieldName))
                    {
                        queryFieldsDropDown.Items.Insert(0, new ListItem("?" + assignment.FieldName + "?"));
                        queryFieldsDropDown.SelectedIndex = 0;
                    }
                }
                else
                {
                    // With no known fields, only the placeholder is shown, and nothing is selected
                    // explicitly.
                    queryFieldsDropDown.Items.Add(new ListItem("?" + assignment.FieldName + "?"));
                }

                string valueExpression = assignment.Value == null ? string.Empty : assignment.Value.ToString();
                valueExpressionTextBox.Text = valueExpression;

                var expressionOptions = new WorkflowExpressionWizardOptions(Page, (Workflow)activity.Parent, activity)
                 {
                     PageTitle = "Update Data",
                     WizardTitle = "Expression",
                     ExpressionFormat = SqExpressionFormat.Object,
                     DataSourcePath = new String[] { TargetQueryTextBox.Text },
                     AllowComplexTypeSelection = true
                 };

                expressionOptions.ClientValueControl = valueExpressionTextBox.ClientID;

                valueExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(expressionOptions);
            }
        }

        protected void OnTargetQueryExpressionButtonClick(object sender, EventArgs e)
        {
            RetrieveTargetQueryProperties();
            RebindAssignmentGrid();
        }

        protected void OnTargetQueryTextBoxTextChanged(object sender, EventArgs e)
        {
            RetrieveTargetQueryProperties();
            RebindAssignmentGrid();
        }

        protected void OnAddRowButtonClick(object sender, EventArgs e)
        {
            if (Assignments == null)
            {
                Assignments = new List<SelleZo.Sequence.Activities.DataActivityQueryFieldAssignment>();
            }

            // Picks the first field not yet assigned. Nothing is added when no such field exists.
            var firstSúitableQueryField = QueryFields == null ? null : QueryFields
                .Where(qf => !Assignments.Any(a => a.FieldName == qf.DataSourceName))
                .FirstOrDefault();
            if (firstSúitableQueryField == null)
                return;
            Assignments.Add(new SelleZo.Sequence.Activities.DataActivityQueryFieldAssignment() { FieldName = firstSúitableQueryField.DataSourceName, Value = null });
            // Makes the grid's pre-render handler focus the new last row's value box.
            scrollToBottomRow = true;

            RebindAssignmentGrid();
        }

        private void RebindAssignmentGrid()
        {
            AssignmentsGrid.DataSource = Assignments;
            AssignmentsGrid.DataBind();
        }

        private void RetrieveTargetQueryProperties()
        {
            if (!string.IsNullOrEmpty(TargetQueryTextBox.Text))
            {
                var activity = Activity;

                SqExpression targetQuery = TargetQueryTextBox.Text;

                try
                {
                    var context = SelleZo.Sequence.Expressions.Compilation.ExpressionParseContext.Create(activity);
                    var parseResult = targetQuery.Parse(context);
                    var targetQuerySearch = parseResult.Body;

                    var targetActivity = context.Scope.Find(targetQuerySearch, typeof(Activity)) as SelleZo.Sequence.Activities.IEntityBoundActivity;
                    var targetEntity = context.Scope.Find(targetQuerySearch, typeof(SelleZo.Sequence.Data.Modeling.EntityQuery)) as SelleZo.Sequence.Data.Modeling.EntityQuery;

                    // Fields are listed only when the text resolves to both an entity-bound
                    // activity and an entity query.
                    if (targetActivity != null && targetEntity != null)
                    {
                        // Only non-system, updatable members are listed, so IsRequired, copied
                        // from IsSystem, is false for every field produced here.
                        var query = from p in targetEntity.ElementType.PersistentMembers
                                    where p.IsSystem == false && p.IsUpdatable == true
                                    select new DataActivityQueryField
                                    {
                                        Name = p.DisplayName,
                                        DataSourceName = p.DataSourceName,
                                        IsRequired = p.IsSystem
                                    };
                        QueryFields = query.ToList();
                    }
                    else
                    {
                        QueryFields = null;
                    }
                }
                catch
                {
                    // On a parse or lookup failure the user is told and the field list is cleared,
                    // which also disables adding rows.
                    GetService<IUIService>().ShowMessage("The query could not be parsed, please make sure you select a table query.");
                    QueryFields = null;
                }
            }
            else
            {
                QueryFields = null;
            }
        }

    	protected void OnQueryFieldsEmptyValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            foreach(var assignment in Assignments)
            {
                // Every assignment is checked, and each empty one overwrites the message, so it
                // names the last empty field found.
                if(assignment.Value == null || assignment.Value == SqExpression.Empty)
                {
                    args.IsValid = false;
                    QueryFieldsEmptyValidator.ErrorMessage = String.Format("The field {0} value is empty.", assignment.FieldName);
                }
            }
        }

        protected void OnAssignmentsGridPreRender(object sender, EventArgs e)
        {
            // Focus is moved only in the request where a row was just added, because the flag is
            // set only by the add handler.
            if (AssignmentsGrid.Rows.Count > 0 && scrollToBottomRow)
            {
                var valueExpressionTextBox = AssignmentsGrid.Rows[AssignmentsGrid.Rows.Count - 1].FindControl<TextBox>("ValueExpressionTextBox");
                if (valueExpressionTextBox != null)
                {
                    valueExpressionTextBox.Focus();
                }
            }
        }
        #endregion

        /// <summary>
        /// Kept in an instance field rather than in view state, so it resets to false on every
        /// request.
        /// </summary>
        bool scrollToBottomRow = false;
    }
}
