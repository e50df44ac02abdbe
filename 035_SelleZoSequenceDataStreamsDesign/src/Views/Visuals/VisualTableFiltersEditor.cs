/*
 * Edits a visual's table filters as grid rows, one per ParameterFilterAssignment held in
 * Editor.Assignments. Each row offers a field combo, an operator combo and a value editor picked
 * by the row's source type. Every handler finds its assignment by the row's ItemIndex, changes it,
 * and then rebinds the grid from Editor.Assignments, so grid rows must stay in the same order as
 * that list. SaveTo turns the assignments, grouped by source type, into the data view's where
 * parameters and where text.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Design.Web.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class VisualTableFiltersEditor : VisualFiltersComponentDesignerView
    {
        protected UpdatePanel VisualTableFiltersGridUpdatePanel;
        protected RadGrid VisualTableFiltersGrid;
        protected Panel AddFilterPanel;
        protected RadButton AddFilter;

        /// <summary>
        /// Hands the table grid to the base view, which owns the grid handling that this class
        /// overrides.
        /// </summary>
        protected override RadGrid VisualFiltersGrid
        {
            get
            {
                return this.VisualTableFiltersGrid;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The fixed key "designerhelperjs" means a second registration under the same key on a
            // page adds no second script tag; the URL is fingerprinted before it is emitted.
            this.Page.ClientScript.RegisterClientScriptInclude("designerhelperjs",
                SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(this.Page.ResolveUrl("~/Web/UI/Analytics/Resources/JavaScript/designer.helper.min.js")));
        }

        protected override void OnVisualFiltersGridItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem gridItem = e.Item as GridDataItem;
            // Header, footer and other non-data items are not GridDataItem, so only real rows are
            // bound.
            if (gridItem == null) return;
            //Binds a row of the Visuals Parameters Grid
            ParameterFilterAssignment assignment = (ParameterFilterAssignment)e.Item.DataItem;
            if (assignment == null) return;
            RadComboBox TableColumnCombo = gridItem.FindControl<RadComboBox>("TableColumnCombo");
            RadComboBox OperatorCombo = gridItem.FindControl<RadComboBox>("OperatorCombo");
            TextBox ExpressionParameterValueTextbox = gridItem.FindControl<TextBox>("ExpressionParameterValueTextBox");
            Button ExpressionParameterValueButton = gridItem.FindControl<Button>("ExpressionParameterValueButton");
            TextBox RequestParameterValueTextBox = gridItem.FindControl<TextBox>("RequestParameterValueTextBox");
            RadComboBox ParameterSourceTypeDropdownList = gridItem.FindControl<RadComboBox>("ParameterSourceTypeDropdownList");
            RadComboBox DashboardFilterParameterValueDropdownList = gridItem.FindControl<RadComboBox>("DashboardFilterParameterValueCombobox");

            // The combo is rebuilt on every bind; the row's current field comes first, then every
            // other query member. For example, with field "Qty" and members Price, Qty, Tax, the
            // items are Qty, Price, Tax.
            TableColumnCombo.Items.Clear();
            RadComboBoxItem assignmentItem = new RadComboBoxItem()
            {
                Text = assignment.FieldName.Ellipsis(TableColumnCombo.Width.Value),
                Value = assignment.FieldName,
                CssClass = "wzTextOverflow",
                ImageUrl = GetTypeIconImageUrl(assignment.TypeKind)
            };

            // Deferred LINQ: the member list is built again when AddRange enumerates it. Text goes
            // through Ellipsis with the combo width, while Value keeps the full field name for
            // selection and matching.
            IEnumerable<RadComboBoxItem> parameterAssignmentsItems =
                    GetAllAvailableParameterAssignmentsList(this.Editor.SelectedQueryName).Select(m => new RadComboBoxItem()
                    {
                        Text = m.FieldName.Ellipsis(TableColumnCombo.Width.Value),
                        Value = m.FieldName,
                        ImageUrl = GetTypeIconImageUrl(m.TypeKind)

                    });

            TableColumnCombo.Items.Add(assignmentItem);
            // Skipping the item whose Value equals the current field stops the current field from
            // appearing twice.
            TableColumnCombo.Items.AddRange(parameterAssignmentsItems.Where(m => m.Value != assignmentItem.Value));
            TableColumnCombo.SelectedValue = assignment.FieldName;
            TableColumnCombo.ToolTip = assignment.FieldName;
           
            //Filling the Dashboard Filter Parameters Dropdown list
            DashboardFilterParameterValueDropdownList.Items.Clear();

            // Items show the parameter's key and store its value, sorted by key.
            IEnumerable<RadComboBoxItem> NamedParametersItems =
                 DataStreamElementsExtensions.GetNamedParameters(this.VisualWizardService.DataStream.DashboardFilters).OrderBy(m => m.Key)
                    .Select(m => new RadComboBoxItem()
                    {
                        Text = m.Key,
                        Value = m.Value
                    });

            DashboardFilterParameterValueDropdownList.EmptyMessage = "Connect to Dashboard Filter";
            DashboardFilterParameterValueDropdownList.Items.AddRange(NamedParametersItems);
            OperatorCombo.SelectedValue = assignment.Operator;
            Boolean expValue = assignment.SourceType == VisualSourceType.Expression;
            Boolean isReqValue = assignment.SourceType == VisualSourceType.Context;
            // An Expression assignment whose value is the literal "null" is shown as source None
            // with empty text boxes and no expression editor.
            Boolean isNull = assignment.SourceType == VisualSourceType.Expression && assignment.Value == "null";
            Boolean isDashboardFilterValue = assignment.SourceType == VisualSourceType.DashboardFilter;
            // The dropdown holds the enum's integer as text; for example, a Context assignment
            // selects ((int)VisualSourceType.Context).ToString(), and a "null" expression selects
            // the None value.
            ParameterSourceTypeDropdownList.SelectedValue = (isNull ? ((int)VisualSourceType.None).ToString() : ((int)assignment.SourceType).ToString());
            ExpressionParameterValueTextbox.Text = !isNull ? assignment.Value : string.Empty;
            RequestParameterValueTextBox.Text = !isNull ? assignment.Value : string.Empty;
            // this checks if the assignment already has the Dashboard Filter connected to it
            // therefore we don't have to select value from the dropdown list and everything is shown correctily from the start.
			// If value is already added Assignment and not existing in Dashboard Filters dropdown list, search screws up,
			// so we Append it in the end of EmptyMessage value, in dropdown list. 
            if (isDashboardFilterValue && DashboardFilterParameterValueDropdownList.Items.Any(m => m.Value == assignment.Value))
            {
                DashboardFilterParameterValueDropdownList.SelectedValue = (!isNull ? assignment.Value : string.Empty);
             }
            else if ( assignment.Value != null && assignment.Value != "null"
                                               && assignment.Value != string.Empty) 
            {
                DashboardFilterParameterValueDropdownList.EmptyMessage = "?" + assignment.Value + "?";  
            }
            ExpressionParameterValueTextbox.Visible = expValue && !isNull;
            // The expression button is shown only to administrators or developers, and only where
            // the expression text box is shown.
            ExpressionParameterValueButton.Visible = expValue && !isNull && (this.CurrentUser.IsAdministrator || this.CurrentUser.IsDeveloper);
            RequestParameterValueTextBox.Visible = isReqValue;
            DashboardFilterParameterValueDropdownList.Visible = isDashboardFilterValue;
        }

        protected void OnDeleteParameterButtonClick(object sender, EventArgs e)
        {
            // The clicked button's naming container is its grid row; ItemIndex is used directly as
            // a position in Editor.Assignments.
            GridItem item = (GridItem)((Control)sender).NamingContainer;
            ParameterFilterAssignment VisualFilterAssignment = Editor.Assignments[item.ItemIndex];
            Editor.Assignments.Remove(VisualFilterAssignment);

            // Rebinding after removal renumbers the rows, so later ItemIndex lookups line up with
            // the shortened list again.
            this.VisualTableFiltersGrid.DataSource = Editor.Assignments;
            this.VisualTableFiltersGrid.Rebind();
        }

        protected void OnTableColumnComboSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox control = (RadComboBox)sender;
            GridItem item = (GridItem)((WebControl)sender).NamingContainer;
            ParameterFilterAssignment assignment = Editor.Assignments[item.ItemIndex];
            assignment.FieldName = control.SelectedValue;
            // Single throws if no query member, or more than one, has the chosen name, so the
            // combo must only offer names of query members.
            assignment.TypeKind = this.VisualWizardService.QueryMembers.Single(m => m.Name == assignment.FieldName).TypeKind;

            if (assignment.SourceType == VisualSourceType.Context)
            {
                // A Context assignment's value follows its field name, so changing the field also
                // changes the request value.
                assignment.Value = assignment.FieldName;
            }
            this.VisualTableFiltersGrid.DataSource = Editor.Assignments;
            this.VisualTableFiltersGrid.Rebind();
        }

        protected void OnOperatorComboSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox control = (RadComboBox)sender;
            GridItem item = (GridItem)((WebControl)sender).NamingContainer;
            ParameterFilterAssignment assignment = this.Editor.Assignments[item.ItemIndex];
            assignment.Operator = control.SelectedValue;
            this.VisualTableFiltersGrid.DataSource = Editor.Assignments;
            this.VisualTableFiltersGrid.Rebind();
        }

        protected void OnAddFilter(object sender, EventArgs e)
        {
            // A new filter starts on the first query member with the EQ operator; when the query
            // has no members nothing is added.
            List<ParameterFilterAssignment> parameterAssignmentsList = this.GetAllAvailableParameterAssignmentsList(this.Editor.SelectedQueryName);
            ParameterFilterAssignment assignment = parameterAssignmentsList.FirstOrDefault();
            if (assignment != null)
            {
                // GetAvailableParameterName is given the current assignments to pick the new row's
                // parameter name.
                assignment.Name = GetAvailableParameterName(Editor.Assignments);
                assignment.Use = true;
                assignment.Valid = true;
                assignment.TypeKind = assignment.TypeKind;
                assignment.SourceType = VisualSourceType.Expression;
                this.Editor.Assignments.Add(assignment);
                this.VisualTableFiltersGrid.DataSource = Editor.Assignments;
                this.VisualTableFiltersGrid.Rebind();
            }
        }

        public override void SaveTo(DataStreams.Visual visual)
        {
            // Nothing is written to the data view if the page fails validation or there are no
            // assignments.
            if (!Page.IsValid || this.Editor.Assignments == null)
                return;

            EntityModelDataView dataView = (EntityModelDataView)visual.DataViewReference.DataView;
            VisualWhereExpressionBuilder.VisualWhereStatement statement = new VisualWhereExpressionBuilder.VisualWhereStatement();
            // Old where parameters are cleared first so that repeated saves do not pile up
            // parameters.
            dataView.WhereParameters.Clear();
            // All four calls share one statement, in this order: Expression, Context, None, then
            // DashboardFilter. None rows use the expression binder too.
            SetParameters<TableAssignmentBinder, ExpressionParameterBinder>(dataView, this.Editor.Assignments?.Where(m => m.SourceType == VisualSourceType.Expression)?.ToList(), statement);
            SetParameters<TableAssignmentBinder, ContextParameterBinder>(dataView, this.Editor.Assignments?.Where(m => m.SourceType == VisualSourceType.Context)?.ToList(), statement);
            SetParameters<TableAssignmentBinder, ExpressionParameterBinder>(dataView, this.Editor.Assignments?.Where(m => m.SourceType == VisualSourceType.None)?.ToList(), statement);
            SetParameters<TableAssignmentBinder, DashboardFilterParameterBinder>(dataView, this.Editor.Assignments?.Where(m => m.SourceType == VisualSourceType.DashboardFilter)?.ToList(), statement);

            // The where text is only set after every group has added its conditions to the
            // statement.
            dataView.Where = statement.ToString();
        }

        /// <summary>
        /// Keeps only the target assignments whose FieldName still names a current query member,
        /// marks them valid and in use, and sorts them by field name. For example, targets Tax,
        /// Price against members Price, Qty give just Price.
        /// </summary>
        protected override List<ParameterFilterAssignment> SyncQueryParametersAssignments(List<ParameterFilterAssignment> TargetParametersAssignments)
        {
            List<ParameterFilterAssignment> availableParametersList = GetAllAvailableParameterAssignmentsList(this.Editor.SelectedQueryName);
            var selectedParameters = GetSelectedParametersAvailableList(TargetParametersAssignments,availableParametersList);
            selectedParameters.ForEach(p => { p.Valid = true; p.Use=true; });

            return selectedParameters.OrderBy(m => m.FieldName).ToList();
        }

        private List<ParameterFilterAssignment> GetSelectedParametersAvailableList(List<ParameterFilterAssignment> TargetParametersAssignments, List<ParameterFilterAssignment> availableParametersList)
        {
            // The member name list is projected again for each target, so the cost grows with
            // targets times members; matching is by exact FieldName.
            var list = TargetParametersAssignments.Where(m => availableParametersList.Select(s=>s.FieldName).Contains(m.FieldName)).ToList();
            list.ForEach(p => p.Valid = true);

            return list;
        }

        private List<ParameterFilterAssignment> GetNotSelectedParametersAvailableList(List<ParameterFilterAssignment> TargetParametersAssignments, List<ParameterFilterAssignment> availableParametersList)
        {
            // Returns fresh member assignments whose field is not already targeted, each set to
            // the Expression source.
            var list = availableParametersList.Where(m => !TargetParametersAssignments.Select(s => s.FieldName).Contains(m.FieldName)).ToList();
            list.ForEach(p => { p.Valid = true; p.SourceType = VisualSourceType.Expression; });

            return list;
        }

        private List<ParameterFilterAssignment> GetAllAvailableParameterAssignmentsList(string QueryName)
        {
            // Builds a new assignment object per query member on every call, so callers may change
            // the results without touching Editor.Assignments; EQ is the default operator.
            List<ParameterFilterAssignment> availableParametersList = this.VisualWizardService.QueryMembers.Select(m => new ParameterFilterAssignment
            {
                FieldName = m.Name,
                Operator = VisualWhereExpressionBuilder.VisualWhereOperators.EQ.ToString(),
                TypeKind = m.TypeKind,
                Valid = true

            }).ToList();

            return availableParametersList;
        }
    }
}
