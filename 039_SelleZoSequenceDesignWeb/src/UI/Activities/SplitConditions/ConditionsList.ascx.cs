/*
 * Edits the ordered conditions of a split activity through a DataSet kept in view state. The
 * DataSet has one table whose rows each hold an expression string, a target activity id and a row
 * id. The first pre-render builds the table from the activity's conditions and target activities.
 * Every pre-render rebinds the grid, and row creation fills each row's order list, target list and
 * expression editor button. The add, delete, reorder, target-change and expression handlers change
 * the table in place. SaveTo rebuilds the activity's conditions from the rows, creates links where
 * needed, and removes outgoing links to targets that no row references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using Link = SelleZo.Sequence.Link;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions
{
    public class ConditionsList : ActivityDesignerView
    {
        #region Constants
 
        private const string expressionColumnName = "expression";
        private const string referenceColumnName = "reference";
        private const string idColumnName = "id";
        /// <summary>
        /// Name of the only table, and also the view-state key under which the DataSet is stored.
        /// </summary>
        private const string tableName = "Conditions";

        #endregion

        #region Controls

        protected HiddenField ConditionHiddenField;
        protected GridView ConditionsGridView;
        protected Label Label1;
        protected LinkButton AddConditionButton;

        #endregion

        #region Properties

        protected string ExpressionColumnName
        {
            get { return expressionColumnName; }
        }

        protected string ReferenceColumnName
        {
            get { return referenceColumnName; }
        }

        /// <summary>
        /// The DataSet lives in view state, so the table and the user's edits survive postbacks. It
        /// is null until CreateConditionsTable first assigns it.
        /// </summary>
        protected DataSet Conditions
        {
            get { return ViewState.Get<DataSet>(tableName); }
            set { ViewState.Set<DataSet>(tableName, value); }
        }

        #endregion

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Event handlers are not kept between requests, so the click handler has to be
            // attached on every load for a postback click to reach it.
            AddConditionButton.Click += new EventHandler(this.OnAddConditionButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(AddConditionButton);
            // The table is built from the activity only once. Later requests reuse the view-state
            // copy, so pending edits are not overwritten by the saved activity.
            if (Initialized == false)
            {
                SplitActivity is_host_data = (SplitActivity)this.Host.WorkflowElement;
                CreateConditionsTable(is_host_data);
                Initialized = true;
            }
            // Rebinding on every pre-render makes the grid show the changes that the event
            // handlers made earlier in the same request.
            InitGrid();
            base.OnPreRender(e);
        }

        private void OnAddConditionButtonClick(object sender, EventArgs e)
        {
            // Only the row id is set here. The reference column is filled when the row is next
            // created, because GetLinkReferenceDropDownList writes the list's selected value back
            // into the row.
            DataRow newRow = Conditions.Tables[tableName].NewRow();
            newRow[idColumnName] = Guid.NewGuid();
            Conditions.Tables[tableName].Rows.Add(newRow);
        }

        /// <summary>
        /// Grid row index is used directly as the table row index, so the grid must stay bound to
        /// the table's rows in their own order.
        /// </summary>
        protected void ConditionsGridViewRowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Order
                this.GetOrderDropDownList(e.Row);

                // Link reference
                Guid linkRef;
                // The stored reference, kept as a string, is parsed so the target list can
                // preselect the matching entry.
                GuidUtil.TryParse(Conditions.Tables[tableName].Rows[e.Row.RowIndex][referenceColumnName].ToString(), out linkRef);
                GetLinkReferenceDropDownList(linkRef, e.Row);

                // Expression
                TextBox expressionTextBox = (TextBox) e.Row.FindControl("ExpressionTextBox");
                // Read-only because the expression only changes through the modal expression
                // wizard and OnConditionButtonClick.
                expressionTextBox.ReadOnly = true;
                expressionTextBox.Text = Conditions.Tables[tableName].Rows[e.Row.RowIndex][expressionColumnName].ToString();

                Button editButton = (Button)e.Row.FindControl("EditButton");

                SplitActivity activity = (SplitActivity)Host.WorkflowElement;
                // The wizard is set to produce a Boolean expression in string form, and to write
                // its result into this row's text box on the client.
                WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, (Workflow)activity.Parent, activity);
                options.CancelPostBack = false;
                options.PageTitle = WfUtil.GetActivityDisplayName(activity) + " Activity";
                options.WizardTitle = "Condition Expression";
                options.ExpressionFormat = SqExpressionFormat.String;
                options.ClientValueControl = expressionTextBox.ClientID;
                options.ExpressionType = TypeCode.Boolean;

                // When the dialog returns a value, the callback copies it into the shared hidden
                // field and returns true. An undefined value returns false. OnConditionButtonClick
                // later reads that hidden field on the server.
                options.ClientCallback = 
                    "function(val) { " +
                    "if (val != undefined) { " +
                    ConditionHiddenField.ClientID +
                    ".value = val; return true; } else { return false; }" +
                    " }";
                editButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(options);
            }
        }

        /// <summary>
        /// The hidden field is shared by all rows. The row to update comes from the clicked button,
        /// whose grandparent is the GridViewRow (button, then cell, then row).
        /// </summary>
        protected void OnConditionButtonClick(object sender, EventArgs e)
        {
            string expression = ConditionHiddenField.Value;
            if (expression != null)
            {
                try
                {
                    GridViewRow gr = (GridViewRow)((Button)sender).Parent.Parent;

                    int index = gr.RowIndex;
                    TextBox tb = ((TextBox)gr.FindControl("ExpressionTextBox"));
                    tb.Text = expression;
                    // The table is updated as well as the text box, because the grid is rebound
                    // from the table at pre-render.
                    Conditions.Tables[tableName].Rows[index][expressionColumnName] = tb.Text;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the target list for one row. The first item is blank with the value Guid.Empty.
        /// After it come the activities on the diagram that holds this split, minus start event and
        /// start container activities, plus every container on that diagram that reports a start
        /// activity. All are sorted by name. The entry that matches referenceId is preselected, and
        /// the final selection is written back into the row.
        /// </summary>
        protected Control GetLinkReferenceDropDownList(Guid referenceId, GridViewRow row)
        {
            DropDownList linkReference = (DropDownList)row.FindControl("LinkReferenceDropDownList");

            SplitActivity activity = (SplitActivity)Host.WorkflowElement;
            Workflow workflow = activity.Workflow;

            linkReference.AutoPostBack = true;
            linkReference.Items.Add(new ListItem(String.Empty, Guid.Empty.ToString()));

            WorkflowDiagram diagramByActivity = activity.Workflow.DiagramManager.LookupDiagramByActivity(activity.Id);

            if (diagramByActivity != null)
            {
                IEnumerable<Activity> activities =
                    from d in diagramByActivity.Elements.OfType<ActivityWorkflowDiagramElement>()
                    select d.ActivityRef.Activity into a
                    where a != null
                    where !(a is StartEventActivity) && !(a is StartContainerActivity)
                    select a;

                IEnumerable<ContainerWorkflowDiagramElement> containers = diagramByActivity.Elements.OfType<ContainerWorkflowDiagramElement>();

                foreach (WorkflowElement we in activities.Cast<WorkflowElement>().Union(containers).OrderBy(e => ((INamedWorkflowElement)e).Name))
                {
                    Activity ac = we as Activity;
                    ContainerWorkflowDiagramElement conts = we as ContainerWorkflowDiagramElement;

                    ListItem item = null;

                    if (ac != null)
                    {
                        item = new ListItem(ac.Name, ac.Id.ToString());
                        if (ac.Id == referenceId)
                            item.Selected = true;
                    }

                    Guid value;
                    // A container is listed through its start activity. For example, container C
                    // whose start activity is S shows as "S.Name (C.Name)" with S's id as its
                    // value, so a row that references S preselects it.
                    if (conts != null && conts.TryGetStartActivityId(out value))
                    {
                        ac = workflow.GetActivity(value);
                        item = new ListItem(string.Format("{0} ({1})", ac.Name, conts.Name), value.ToString());
                        if (value == referenceId)
                            item.Selected = true;
                    }

                    if (item != null)
                        linkReference.Items.Add(item);
                }

            }

            // A reference that matches no entry falls back to the blank item.
            if (linkReference.SelectedIndex == -1)
                linkReference.SelectedIndex = 0;

            // Writing the selection back means any reference not in the list is stored as
            // Guid.Empty's string. It also gives newly added rows a reference value.
            Conditions.Tables[tableName].Rows[row.RowIndex][referenceColumnName] = linkReference.SelectedValue;
            return linkReference;
        }

        /// <summary>
        /// Offers the positions 1 to the row count and selects this row's own position. For
        /// example, with 3 rows, the second row lists 1, 2 and 3 with "2" selected.
        /// </summary>
        private Control GetOrderDropDownList(GridViewRow dataRow)
        {
            DropDownList order = (DropDownList)dataRow.FindControl("OrderDropDownList");
            int cnt = Conditions.Tables[tableName].Rows.Count;
            for (int i = 1; i <= cnt; i++)
            {
                order.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
            
            order.SelectedValue = (dataRow.RowIndex + 1).ToString();
            order.AutoPostBack = true;
            return order;
        }

        private void InitGrid()
        {
            this.ConditionsGridView.DataSource = this.Conditions;
            this.ConditionsGridView.DataBind();
        }

        protected void DeleteCondition(object sender, EventArgs e)
        {
            ImageButton delButton = (ImageButton)sender;
            // The image button's grandparent is the GridViewRow, whose index is also the table row
            // index.
            int index = ((GridViewRow)delButton.Parent.Parent).RowIndex;
            DataRow row = Conditions.Tables[tableName].Rows[index];
            Conditions.Tables[tableName].Rows.Remove(row);
            // Rebinds at once so the grid matches the shortened table. Pre-render binds again
            // afterwards.
            this.ConditionsGridView.DataBind();
        }

        protected DataView GetConditions()
        {
            // Returns null when the table is missing; SaveTo reads the returned view's Table.
            if (Conditions.Tables[tableName] != null)
                return Conditions.Tables[tableName].DefaultView;
            return null;
        }

        /// <summary>
        /// Columns added by name alone are string columns, so ids and Guid references are stored as
        /// text.
        /// </summary>
        private void CreateConditionsTable(SplitActivity activity)
        {
            DataSet ds = new DataSet();

            ds.Tables.Add(tableName);
            ds.Tables[tableName].Columns.Add(expressionColumnName);
            ds.Tables[tableName].Columns.Add(referenceColumnName);
            ds.Tables[tableName].Columns.Add(idColumnName);

            if (activity.Conditions.Count > 0 || activity.TargetActivities.Count > 0)
            {
                var emptyTargets = 0;

                // A condition whose link cannot be found gets no row and is counted in
                // emptyTargets.
                foreach (SplitActivityCondition condition in activity.Conditions)
                {
                    Link link = activity.Workflow.GetLink(condition.LinkRef.ToId);

                    if (link != null)
                    {
                        Guid refId = link.TargetActivityId;
                        DataRow row = ds.Tables[tableName].NewRow();
                        row[expressionColumnName] = condition.Expression.ToString();
                        row[referenceColumnName] = refId;
                        row[idColumnName] = Guid.NewGuid();
                        ds.Tables[tableName].Rows.Add(row);
                    }
                    else
                    {
                        emptyTargets++;
                    }
                }

                // Each target activity that no condition points at gets a row with an empty
                // expression. It is matched through the split's outgoing link to that target.
                foreach (Activity targetActivity in activity.TargetActivities)
                {
                    Link link = activity.Workflow.Links.FirstOrDefault(l => l.SourceActivityId == activity.Id && l.TargetActivityId == targetActivity.Id);
                    if (activity.Conditions.FirstOrDefault(c => c.LinkRef.ToId == link.Id) == null)
                    {
                        DataRow row = ds.Tables[tableName].NewRow();
                        row[expressionColumnName] = string.Empty;
                        row[referenceColumnName] = link.TargetActivityId;
                        row[idColumnName] = Guid.NewGuid();
                        ds.Tables[tableName].Rows.Add(row);
                    }
                }

                // A blank row is added when no condition produced a row. For example, with 0
                // conditions and 2 targets, the table ends with 2 target rows and 1 blank row.
                if (activity.Conditions.Count - emptyTargets == 0)
                    this.CreateEmptyConditionRow(ds);
            }
            else
            {
                this.CreateEmptyConditionRow(ds);
            }
            
            // Only assigns when nothing is in view state yet, so an existing DataSet is never
            // replaced.
            if (this.Conditions == null)
            {
                Conditions = ds;
            }
        }

        /// <summary>
        /// A blank row references Guid.Empty, which SaveTo skips.
        /// </summary>
        private void CreateEmptyConditionRow(DataSet ds)
        {
            DataRow row = ds.Tables[tableName].NewRow();
            row[expressionColumnName] = string.Empty;
            row[referenceColumnName] = Guid.Empty;
            row[idColumnName] = Guid.NewGuid();
            ds.Tables[tableName].Rows.Add(row);
        }

        /// <summary>
        /// Selected index i stands for position i + 1. A row moves only when the chosen index
        /// differs from its own.
        /// </summary>
        protected void OnOrderSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList order = (DropDownList)sender;
            GridViewRow gridRow = (GridViewRow)order.Parent.Parent;
            if (order.SelectedIndex != gridRow.RowIndex)
            {
                DataRow movedRow = Conditions.Tables[tableName].Rows[gridRow.RowIndex];
                DataRow newRow = Conditions.Tables[tableName].NewRow();
                // Copying ItemArray keeps the row id, expression and reference. For example, with
                // 3 rows, choosing "3" on row 0 removes it and inserts the copy at index 2, which
                // is the end of the now 2-row table.
                newRow.ItemArray = movedRow.ItemArray;
                Conditions.Tables[tableName].Rows.Remove(movedRow);
                Conditions.Tables[tableName].Rows.InsertAt(newRow, order.SelectedIndex);
            }
        }

        /// <summary>
        /// Stores the chosen target's id string in the row that owns the list.
        /// </summary>
        protected void OnLinkReferenceSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList link = (DropDownList)sender;
            GridViewRow gridRow = (GridViewRow)link.Parent.Parent;
            Conditions.Tables[tableName].Rows[gridRow.RowIndex][referenceColumnName] = link.SelectedValue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the conditions in row order. The activity's conditions are cleared first, then
        /// each row with a non-empty target gets a condition on the link from this split to that
        /// target. The link is created with redirect mode All when it does not exist yet.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);
            SplitActivity splitActivity = (SplitActivity)workflowElement;
            List<Guid> linksToRemove = new List<Guid>();

            //Clean up first all related conditions and condition references
            splitActivity.Conditions.Clear();

            DataView dv = GetConditions();

            string expColumName = this.ExpressionColumnName;
            string refColumName = this.ReferenceColumnName;
            
            foreach (DataRow row in dv.Table.Rows)
            {
                var expStr = row[expColumName].ToString();
                var targetActivityId = new Guid(row[refColumName].ToString());

                if (targetActivityId != Guid.Empty)
                {
                    var link = splitActivity.Workflow.Links.FirstOrDefault(
                        l => l.SourceActivityId == splitActivity.Id && l.TargetActivityId == targetActivityId);

                    if (link == null)
                    {
                        link = new Link { SourceActivityId = splitActivity.Id, TargetActivityId = targetActivityId };
                        link.RedirectMode = WorkflowRedirectMode.All;
                        splitActivity.Workflow.Links.Add(link);
                    }

                    LinkReference linkRef = new LinkReference(link.Id);
                    SplitActivityCondition condition = new SplitActivityCondition(expStr, linkRef);
                    splitActivity.Conditions.Add(condition);
                    // Collects the link ids that stay in use. The following loop deletes the
                    // split's links that are missing from this list.
                    linksToRemove.Add(link.Id);
                }                
            }
            // Drops links to targets no row references. For example, with targets A and B and rows
            // pointing to A and C, the link to C is created and the link to B is removed.
            foreach (Activity targetActivity in splitActivity.TargetActivities)
            {
                Link link = splitActivity.Workflow.Links.FirstOrDefault(l => l.SourceActivityId == splitActivity.Id && l.TargetActivityId == targetActivity.Id);
                if (linksToRemove.Where(l => l.Equals(link.Id)).Count() == 0)
                {
                    splitActivity.Workflow.Links.Remove(link);
                }
            }
        }

        #endregion
    }
}
