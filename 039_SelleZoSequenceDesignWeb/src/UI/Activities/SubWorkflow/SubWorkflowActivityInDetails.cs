/*
 * Edits the argument mappings that copy values from the main workflow into a sub-workflow. The
 * mappings live in a DataTable owned by the enclosing SubWorkflowActivityWizard. The grid shows
 * that table, SaveGridState copies textbox text back into it, and SaveTo parses each complete row
 * into a SubWorkflowActivityArgument on the activity. Two expression trees feed the grid: the main
 * tree runs against the edited activity, and the sub tree runs against the selected sub-workflow
 * with filtered nodes. OnPreRender binds the grid once and sets Initialized, Invalidate clears it,
 * and SaveTo does nothing while it is false.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Linq.Conditions;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Linq.Workflows;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Data;

    public class SubWorkflowActivityInDetails : ActivityDesignerView
    {
        /// <summary>
        /// Cache of the sub-workflow's activities that are reachable from its start activity and
        /// carry the target execution extension; filled on first use once a sub-workflow exists.
        /// </summary>
        private IEnumerable<Activity> subWorkflowStartTargetActivities;

        protected ExpressionTreeView MainTreeView;
        protected GridView TransformationGridView;
        protected LinkButton AddConditionButton;
        protected ExpressionTreeView SubTreeView;

        private DataTable MainToSubTransformations
        {
            get { return Wizard.MainToSubTransformations; }
        }

        /// <summary>
        /// Walks up the parent chain to the nearest SubWorkflowActivityWizard, or returns null. The
        /// table, reference and sub-workflow getters here all read through it, so this view must
        /// sit inside that wizard.
        /// </summary>
        private SubWorkflowActivityWizard Wizard
        {
            get
            {
                for (var ctl = this.Parent; ctl != null; ctl = ctl.Parent)
                {
                    if (ctl is SubWorkflowActivityWizard)
                        return (SubWorkflowActivityWizard)ctl;
                }
                return null;
            }
        }

        private Guid SubWorkflowId
        {
            get
            {
                var workflow = SubWorkflow;
                return workflow == null
                        ? Guid.Empty
                        : workflow.Id;
            }
        }

        private WorkflowReference SubWorkflowReference
        {
            get { return Wizard.SubWorkflowReference; }
        }

        private Workflow SubWorkflow
        {
            get { return Wizard.SubWorkflow; }
        }

        /// <summary>
        /// Computed once per instance and then kept; while no sub-workflow is selected the cache
        /// stays null and is retried on the next read.
        /// </summary>
        private IEnumerable<Activity> SubWorkflowStartTargetActivities
        {
            get
            {
                if (subWorkflowStartTargetActivities == null)
                {
                    var workflow = SubWorkflow;
                    if (workflow != null)
                    {
                        subWorkflowStartTargetActivities = workflow.GetActivitiesConnectedToStartActivity(
                            a => a.Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>() != null);
                    }
                }

                return subWorkflowStartTargetActivities;
            }
        }

        public override void SaveTo(Activity workflowElement)
        {
            // Nothing is saved before OnPreRender has bound the grid and set Initialized, or after
            // Invalidate has cleared it; in those cases the activity keeps its existing mappings.
            if (!Initialized)
                return;

            SubWorkflowActivity targetActivity = (SubWorkflowActivity)workflowElement;

            // Pulls the current textbox text into the table first, so edits made on this request
            // are included.
            this.SaveGridState();
            
            var arguments = new List<SubWorkflowActivityArgument>();

            foreach (DataRow tr in this.MainToSubTransformations.Rows)
            {
                var source = tr["source"].ToString();
                var target = tr["target"].ToString();
                // Rows with an empty source or target are skipped and produce no argument.
                if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target))
                {
                    var argument = new SubWorkflowActivityArgument();

                    var parseContext = ExpressionParseContext.Create(this.MainTreeView.Runtime);
                    // Parses the source in the main tree's runtime context; the parse result is
                    // not kept, and a parse exception leaves SaveTo before any mapping on the
                    // activity is changed.
                    SqExpression.Object(source).Parse(parseContext);
                    argument.SourceValue = (SqExpression)source;

                    ExpressionParseContext destParseContext = ExpressionParseContext.Create(this.SubTreeView.Runtime);
                    // The target is parsed in the sub tree's context, and its scope is searched
                    // for the data column the expression refers to; a target that names no column
                    // is rejected below.
                    System.Linq.Expressions.Expression destBody = SqExpression.Object(target).Parse(destParseContext).Body;
                    var destField = destParseContext.Scope.Find(destBody, typeof(DbTableColumn)) as DbTableColumn;

                    if (destField == null)
                        throw new InvalidOperationException("The expression '" + target + "' must represent a reference to the data field.");

                    Activity destActivity = destParseContext.Scope.Find(destBody, typeof(Activity)) as Activity;
                    DataFieldReference destFieldRef = null;
                    // If the target expression also refers to an activity, the field is addressed
                    // through that activity instance; otherwise it becomes a workflow variable
                    // field reference that keeps the column name alongside the target text.
                    if (destActivity == null)
                        destFieldRef = new WorkflowVariableDataFieldReference(target, destField.ColumnName);
                    else
                        destFieldRef = new ActivityInstanceDataFieldReference(target);
                                            
                    argument.TargetField = destFieldRef;

                    arguments.Add(argument);
                }
            }

            // The activity's list is cleared only after every row has been converted, so a failure
            // above leaves the old mappings in place; the new list follows table row order.
            targetActivity.MainWorkflowToSubWorkflow.Clear();
            foreach (var mapping in arguments)
                targetActivity.MainWorkflowToSubWorkflow.Add(mapping);
        }

        /// <summary>
        /// Copies textbox text from each grid row into the table row at the same index, which lines
        /// up because InitGrid binds the grid directly to this table. A row where either box is
        /// empty is left unchanged in the table, so a half-filled row keeps its previous values.
        /// </summary>
        internal void SaveGridState()
        {
            var gridRows = this.TransformationGridView.Rows;
            var ds = this.MainToSubTransformations;

            foreach (GridViewRow gridRow in gridRows)
            {
                var sourceTextBox = (TextBox)gridRow.FindControl("SourceTextBox");
                var targetTextBox = (TextBox)gridRow.FindControl("TargetTextBox");

                if (sourceTextBox.Text != string.Empty && targetTextBox.Text != string.Empty)
                {
                    DataRow dr = ds.Rows[gridRow.RowIndex];
                    dr["source"] = sourceTextBox.Text;
                    dr["target"] = targetTextBox.Text;
                }
            }
        }

        /// <summary>
        /// Resets the sub tree and clears Initialized, so the next OnPreRender re-checks the add
        /// button and rebinds the grid, and SaveTo skips saving until then.
        /// </summary>
        internal void Invalidate()
        {
            this.SubTreeView.Invalidate();
            Initialized = false;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            AddConditionButton.Click += this.OnAddTransformationButtonClick;

            // Selecting a node calls a client function, the source one for the main tree and the
            // target one for the sub tree; activity properties are left out of the sub tree.
            MainTreeView.OnClientNodeSelected = "function (value) { sourceNodeDblClick(value); } ";
            SubTreeView.OnClientNodeSelected = "function (value) { targetNodeDblClick(value); } ";
            SubTreeView.ExcludeActivityProperties = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(AddConditionButton);

            var activity = (SubWorkflowActivity)Host.WorkflowElement;

            // Runs on the first render and after Invalidate; adding rows is enabled only once a
            // sub-workflow is selected.
            if (!Initialized)
            {
                this.AddConditionButton.Enabled = this.SubWorkflow != null;                

                this.InitGrid();

                Initialized = true;
            }

            // Rebuilt on each PreRender for every row. Each row gets its own options so the
            // expression dialog writes back into that row's source textbox. The button first calls
            // markTD with both box ids, then opens the modal expression wizard in object format,
            // validating on close and rejecting an empty expression.
            foreach (GridViewRow gridRow in this.TransformationGridView.Rows)
            {
                var sourceTextBox = (TextBox)gridRow.FindControl("SourceTextBox");
                var targetTextBox = (TextBox)gridRow.FindControl("TargetTextBox");
                var conditionButton = (Button)gridRow.FindControl("SourceExpressionButton");

                var expOptions = new Expressions.WorkflowExpressionWizardOptions(this, (Workflow)activity.Parent, activity);
                expOptions.CancelPostBack = true;
                expOptions.PageTitle = "SubWorkflow Activity";
                expOptions.WizardTitle = "Main Transformation Expression";
                expOptions.ExpressionFormat = SqExpressionFormat.Object;
                expOptions.ClientValueControl = sourceTextBox.ClientID;
                expOptions.ValidateOnClose = true;
                expOptions.ValidateEmptyExpression = true;

                conditionButton.OnClientClick = "markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');" + Page.ClientScript.GetShowModalDialogReference(
                    expOptions);
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The textboxes are set read-only during Render, after view state has been saved, so
            // the setting shapes this response's markup without being stored for later requests.
            foreach (GridViewRow gridRow in this.TransformationGridView.Rows)
            {
                var sourceTextBox = (TextBox)gridRow.FindControl("SourceTextBox");
                var targetTextBox = (TextBox)gridRow.FindControl("TargetTextBox");

                sourceTextBox.ReadOnly = true;
                targetTextBox.ReadOnly = true;
            }

            base.Render(writer);
        }

        /// <summary>
        /// Ignored until a sub-workflow is selected. Current edits are saved first because
        /// rebinding refills the textboxes from the table; the new row gets only a fresh Guid id.
        /// </summary>
        protected void OnAddTransformationButtonClick(object sender, EventArgs e)
        {
            if (SubWorkflow != null)
            {
                this.SaveGridState();

                DataRow newRow = this.MainToSubTransformations.NewRow();
                newRow["id"] = Guid.NewGuid();
                this.MainToSubTransformations.Rows.Add(newRow);

                this.InitGrid();
            }
        }
        /// <summary>
        /// The ImageButton sits in a table cell of a grid row, so two Parent steps reach the row,
        /// whose index picks the table row to remove; edits are saved first so the other rows keep
        /// them through the rebind.
        /// </summary>
        protected void DeleteCondition(object sender, EventArgs e)
        {
            this.SaveGridState();

            int idx = ((GridViewRow)((TableCell)(((ImageButton)sender).Parent)).Parent).RowIndex;

            DataRow deleteRow = this.MainToSubTransformations.Rows[idx];
            this.MainToSubTransformations.Rows.Remove(deleteRow);

            this.InitGrid();
        }
        /// <summary>
        /// Runs for each bound data row. Focus and blur on either box call markTD and unMarkTD with
        /// both box ids. The tooltips and the empty check read the text before it is replaced below
        /// by the table's source and target values. The startup script uses one fixed key on
        /// typeof(Page), so only the first registration on a request is emitted.
        /// </summary>
        protected void OnTransformationGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
                return;

            var sourceTextBox = (TextBox)e.Row.FindControl("SourceTextBox");
            var targetTextBox = (TextBox)e.Row.FindControl("TargetTextBox");

            sourceTextBox.Attributes["onfocus"] = "return markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            sourceTextBox.Attributes["onblur"] = "return unMarkTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            targetTextBox.Attributes["onfocus"] = "return markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            targetTextBox.Attributes["onblur"] = "return unMarkTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";

            sourceTextBox.ToolTip = sourceTextBox.Text;
            targetTextBox.ToolTip = targetTextBox.Text;

            if (sourceTextBox.Text == string.Empty)
            {
                this.Page.ClientScript.RegisterStartupScript(
                    typeof(Page),
                    "onload",
                    "<script for='" + sourceTextBox.ClientID + "' event='onload'>return this.focus();</script>");
            }

            sourceTextBox.Text = this.MainToSubTransformations.Rows[e.Row.RowIndex]["source"].ToString();
            targetTextBox.Text = this.MainToSubTransformations.Rows[e.Row.RowIndex]["target"].ToString();

            ((RequiredFieldValidator)e.Row.FindControl("SourceValidator")).ErrorMessage = SelleZo.Sequence.Utility.RsUtil.Format(DesignRs.ExTheTransformationMissesAValue, "source");
            ((RequiredFieldValidator)e.Row.FindControl("TargetValidator")).ErrorMessage = SelleZo.Sequence.Utility.RsUtil.Format(DesignRs.ExTheTransformationMissesAValue, "target");
        }

        protected void OnMainTreeViewRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            // The main tree resolves expressions against the activity being edited.
            e.RuntimeArguments = new object[] { Host.WorkflowElement };
        }

        protected void OnSubTreeViewRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            // With no sub-workflow selected the runtime arguments are left unset.
            if (null != this.SubWorkflow)
            {
                e.RuntimeArguments = new object[] { this.SubWorkflow };
            }
        }

        /// <summary>
        /// Sets e.Cancel for sub tree nodes as they populate, and cancels every node while no
        /// sub-workflow is selected. Member nodes pass only for the Variables member of
        /// WorkflowView. Activity nodes pass only for start-connected activities that have the
        /// target execution extension. Form fields are cancelled for subforms, and entity
        /// properties are cancelled when they are associations, system, identity, version or
        /// computed.
        /// </summary>
        protected void OnSubTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
        {
            ExpressionTreeNode node = e.Node;

            if (this.SubWorkflow == null)
            {
                e.Cancel = true;
                return;
            }

            var memberNode = node as MemberExpressionTreeNode;
            if (memberNode != null)
            {
                e.Cancel = memberNode.DeclaringType != typeof(WorkflowView) 
                        || memberNode.MemberName != "Variables";
            }

            var actNode = node as ActivityExpressionTreeNode;
            if (actNode != null)
            {
                e.Cancel = this.SubWorkflowStartTargetActivities.Any(a => a.Id == actNode.Activity.Id) == false;
            }

            var fieldNode = node as FormFieldExpressionTreeNode;
            if (fieldNode != null)
            {
                e.Cancel = fieldNode.FormField is SubformField;
            }

            var propNode = node as EntityPropertyExpressionTreeNode;
            if (propNode != null)
            {
                EntityProperty property = propNode.EntityProperty;
                e.Cancel = property.IsAssociation || property.IsSystem || property.IsIdentity || property.IsVersion || property.IsComputed;
            }
        }

        /// <summary>
        /// Rebinding raises OnTransformationGridViewRowDataBound for every row, which refills the
        /// textboxes from the table.
        /// </summary>
        private void InitGrid()
        {
            TransformationGridView.DataSource = this.MainToSubTransformations;
            TransformationGridView.DataBind();
        }

        private static readonly object eventSelectedWorkflowChanged = new object();
    }
}
