/*
 * Edits the mappings that copy values from a sub workflow back into the main workflow. The mapping
 * rows live in a DataTable owned by the enclosing SubWorkflowActivityWizard. This control binds
 * that table to a grid and copies typed text back into it with SaveGridState before any add,
 * delete or save. Two expression trees are involved: one over the selected sub workflow, and one
 * over the host element. The second is filtered so only assignable targets can be expanded. SaveTo
 * parses each complete row. It turns the target into a data-field reference and then replaces the
 * activity's SubWorkflowToMainWorkflow collection.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow
{
    public class SubWorkflowActivityOutDetails : ActivityDesignerView
    {
        protected TextBox SubWorkflowLabel;
        protected ExpressionTreeView SubTreeView;
        protected GridView TransformationGridView;
        protected LinkButton AddConditionButton;
        protected ExpressionTreeView MainTreeView;

        public DataTable SubToMainTransformations
        {
            get { return Wizard.SubToMainTransformations; }
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest SubWorkflowActivityWizard and returns null if
        /// there is none. The properties that read through it do not check the result, so this
        /// control must sit inside that wizard.
        /// </summary>
        private SubWorkflowActivityWizard Wizard
        {
            get
            {
                for (Control control = Parent; control != null; control = control.Parent)
                {
                    if (control is SubWorkflowActivityWizard)
                    {
                        return (SubWorkflowActivityWizard)control;
                    }
                }
                return null;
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
        /// Kept in view state so the value survives postbacks; adding a transformation row sets it
        /// to false.
        /// </summary>
        public bool IsNewSubWorkflow
        {
            get { return ViewState.Get<bool>("IsNewSubWorkflow"); }
            set { ViewState.Set("IsNewSubWorkflow", value); }
        }

        /// <summary>
        /// Called by the wizard when the selected sub workflow changes. Clearing Initialized makes
        /// the next OnPreRender rebind the grid and re-evaluate whether the add button is enabled.
        /// </summary>
        internal void Invalidate()
        {
            SubTreeView.Invalidate();
            Initialized = false;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            AddConditionButton.Click += OnAddTransformationButtonClick;
            // These client handlers receive the value of the node the user selects, one for the
            // source tree and one for the target tree.
            SubTreeView.OnClientNodeSelected = "function (value) { sourceNodeDblClick(value); } ";
            MainTreeView.OnClientNodeSelected = "function (value) { targetNodeDblClick(value); } ";
            SubTreeView.Populating += OnSubTreeViewPopulating;
            MainTreeView.ExcludeActivityProperties = true;
        }

        private void OnSubTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
        {
            // With no sub workflow selected there is nothing to show in the source tree, so
            // expansion is cancelled.
            if (SubWorkflow == null)
            {
                e.Cancel = true;
                return;
            }
        }

        protected void OnAddTransformationButtonClick(object sender, EventArgs e)
        {
            IsNewSubWorkflow = false;

            // Typed text must be copied into the table first, because InitGrid rebinds from the
            // table and would otherwise discard edits in the existing rows.
            SaveGridState();
            DataRow row = SubToMainTransformations.NewRow();
            // Only the id is set here; source and target stay unset until the user fills them in.
            row["id"] = Guid.NewGuid();
            SubToMainTransformations.Rows.Add(row);
            InitGrid();
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(AddConditionButton);

            Workflow z = SubWorkflow;

            // Runs on the first render and again after Invalidate. The add button is enabled only
            // when a sub workflow is selected.
            if (!Initialized)
            {
                AddConditionButton.Enabled = z != null;
                InitGrid();
                Initialized = true;
            }

            if (z != null)
            {
                // The second argument tells the path lookup whether the reference is an
                // ActiveWorkflowReference.
                SubWorkflowLabel.Text = Server.UrlDecode(WorkflowPicker.GetPathFromWorkflow(z, SubWorkflowReference is ActiveWorkflowReference));
                SubWorkflowLabel.ToolTip = SubWorkflowLabel.Text;
            }
            else
            {
                SubWorkflowLabel.Text = string.Empty;
            }

            foreach (GridViewRow row in TransformationGridView.Rows)
            {
                TextBox sourceTextBox = (TextBox)row.FindControl("SourceTextBox");
                TextBox targetTextBox = (TextBox)row.FindControl("TargetTextBox");
                Button sourceExpressionButton = (Button)row.FindControl("SourceExpressionButton");

                if (z != null)
                {
                    // Each row's expression button opens a modal dialog over the sub workflow. The
                    // dialog writes its result into that row's source textbox; markTD first
                    // highlights the row's textbox pair.
                    WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, SubWorkflow);
                    options.CancelPostBack = true;
                    options.PageTitle = "SubWorkflow Activity";
                    options.WizardTitle = "SubWorkflow Transformation Expression";
                    options.ExpressionFormat = SqExpressionFormat.Object;
                    options.ClientValueControl = sourceTextBox.ClientID;
                    options.ValidateOnClose = true;
                    options.ValidateEmptyExpression = true;

                    sourceExpressionButton.OnClientClick = "markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');" + Page.ClientScript.GetShowModalDialogReference(options);
                }
                else
                {
                    sourceExpressionButton.Enabled = false;
                }
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            foreach (GridViewRow row in TransformationGridView.Rows)
            {
                TextBox sourceTextBox = (TextBox)row.FindControl("SourceTextBox");
                TextBox targetTextBox = (TextBox)row.FindControl("TargetTextBox");

                // ReadOnly is set during Render, after view state has been saved, so the flag is
                // not kept in view state. Values are entered through the expression dialog and
                // tree selections rather than by typing.
                sourceTextBox.ReadOnly = true;
                targetTextBox.ReadOnly = true;
            }
            base.Render(writer);
        }

        private void InitGrid()
        {
            // Rebinding raises OnTransformationGridViewRowDataBound for every row.
            TransformationGridView.DataSource = SubToMainTransformations;
            TransformationGridView.DataBind();
        }

        internal void SaveGridState()
        {
            GridViewRowCollection gvrc = TransformationGridView.Rows;
            // Grid row i is copied into table row i; this relies on the grid having been bound
            // from this same table.
            if (SubToMainTransformations.Rows.Count > 0)
            {
                foreach (GridViewRow row in gvrc)
                {
                    TextBox sourceTextBox = (TextBox)row.FindControl("SourceTextBox");
                    TextBox targetTextBox = (TextBox)row.FindControl("TargetTextBox");

                    // A row is copied only when both boxes have text. For example, source "a" with
                    // an empty target leaves the table row's previous values untouched.
                    if (sourceTextBox.Text != string.Empty && targetTextBox.Text != string.Empty)
                    {
                        DataRow drow = SubToMainTransformations.Rows[row.RowIndex];
                        drow["source"] = sourceTextBox.Text;
                        drow["target"] = targetTextBox.Text;
                    }
                }
            }
        }

        protected void DeleteCondition(object sender, EventArgs e)
        {
            SaveGridState();

            // The ImageButton sits in a cell inside the GridViewRow, so two Parent steps reach the
            // row and its index.
            int index = ((GridViewRow)((ImageButton)sender).Parent.Parent).RowIndex;
            DataRow drow = SubToMainTransformations.Rows[index];
            SubToMainTransformations.Rows.Remove(drow);
            InitGrid();
        }

        protected void OnTransformationGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and other non-data rows have none of these textboxes.
            if (e.Row.RowType != DataControlRowType.DataRow)
                return;

            TextBox sourceTextBox = (TextBox)e.Row.FindControl("SourceTextBox");
            TextBox targetTextBox = (TextBox)e.Row.FindControl("TargetTextBox");

            // Focus and blur on either textbox highlight or unhighlight the pair together.
            sourceTextBox.Attributes["onfocus"] = "return markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            sourceTextBox.Attributes["onblur"] = "return unMarkTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            targetTextBox.Attributes["onfocus"] = "return markTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";
            targetTextBox.Attributes["onblur"] = "return unMarkTD('" + sourceTextBox.ClientID + "', '" + targetTextBox.ClientID + "');";

            // The tooltips and the empty check below read the text the template binding produced,
            // before the next lines overwrite it from the table.
            sourceTextBox.ToolTip = sourceTextBox.Text;
            targetTextBox.ToolTip = targetTextBox.Text;

            if (sourceTextBox.Text == string.Empty)
            {
                // The script is registered under one type and key, so at most one such focus
                // script is emitted per request, even if several rows have an empty source.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "onload", "<script for='" + sourceTextBox.ClientID + "' event='onload'>return this.focus();</script>");
            }

            // Values come from the table row with the same index as the grid row.
            sourceTextBox.Text = SubToMainTransformations.Rows[e.Row.RowIndex]["source"].ToString();
            targetTextBox.Text = SubToMainTransformations.Rows[e.Row.RowIndex]["target"].ToString();
            ((RequiredFieldValidator)e.Row.FindControl("SourceValidator")).ErrorMessage = RsUtil.Format(DesignRs.ExTheTransformationMissesAValue, "source");
            ((RequiredFieldValidator)e.Row.FindControl("TargetValidator")).ErrorMessage = RsUtil.Format(DesignRs.ExTheTransformationMissesAValue, "target");
        }

        protected void OnMainTreeViewRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Target expressions are evaluated against the main-workflow element being edited.
            e.RuntimeArguments = new object[] { Host.WorkflowElement };
        }

        protected void OnSubTreeViewRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            var subWorkflow = SubWorkflow;
            if (subWorkflow != null)
            {
                // If no sub workflow is selected, RuntimeArguments is left unset.
                e.RuntimeArguments = new object[] { subWorkflow };
            }
        }

        /// <summary>
        /// Decides which main-workflow nodes may be expanded as targets. On WorkflowView, only the
        /// Variables member is allowed. Activities are allowed only when they carry the
        /// target-execution extension. Subform fields are excluded, and so are association, system,
        /// identity, version and computed entity properties. Each check assigns e.Cancel outright,
        /// so if a node matches several types, the last matching check decides.
        /// </summary>
        protected void OnMainTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
        {
            ExpressionTreeNode node = e.Node;
            MemberExpressionTreeNode memberNode = e.Node as MemberExpressionTreeNode;
            if (memberNode != null)
            {
                e.Cancel = !(memberNode.DeclaringType == typeof(WorkflowView) && memberNode.MemberName == "Variables");
            }
            ActivityExpressionTreeNode activityNode = node as ActivityExpressionTreeNode;
            if (activityNode != null)
            {
                Activity activity = activityNode.Activity;
                e.Cancel = activity.Extensions.Find<ISubWorkflowActivityTargetExecutionExtension>() == null;
            }
            FormFieldExpressionTreeNode formFieldNode = node as FormFieldExpressionTreeNode;
            if (formFieldNode != null)
            {
                e.Cancel = formFieldNode.FormField is SubformField;
            }
            EntityPropertyExpressionTreeNode entityPropertyNode = node as EntityPropertyExpressionTreeNode;
            if (entityPropertyNode != null)
            {
                EntityProperty property = entityPropertyNode.EntityProperty;
                e.Cancel = property.IsAssociation || property.IsSystem || property.IsIdentity || property.IsVersion || property.IsComputed;
            }
        }

        public override void SaveTo(Activity workflowElement)
        {
            // If this page was never initialized in the session, the existing mappings are left as
            // they are.
            if (!Initialized)
            {
                return;
            }
            SubWorkflowActivity subWorkflowActivity = (SubWorkflowActivity)workflowElement;

            SaveGridState();


            // The collection is reset only once every row has been read.
            var items = new System.Collections.Generic.List<SubWorkflowActivityArgument>();

            foreach (DataRow row in SubToMainTransformations.Rows)
            {
                string source = row["source"].ToString();
                string target = row["target"].ToString();
                // Rows that lack a source or a target are skipped without any error.
                if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target))
                {
                    SubWorkflowActivityArgument item = new SubWorkflowActivityArgument();

                    ExpressionParseContext context = ExpressionParseContext.Create(SubTreeView.Runtime);
                    // The source is parsed against the sub workflow's runtime, but only the raw
                    // text is stored.
                    SqExpression.Object(source).Parse(context);

                    item.SourceValue = source;

                    context = ExpressionParseContext.Create(MainTreeView.Runtime);

                    var expression = SqExpression.Object(target).Parse(context).Body;

                    // The target must resolve to a table column. Any other expression stops the
                    // save with InvalidOperationException.
                    DbTableColumn column = context.Scope.Find(expression, typeof(DbTableColumn)) as DbTableColumn;
                    if (column == null)
                    {
                        throw new InvalidOperationException("The expression '" + target + "' must represent a reference to the data field.");
                    }

                    Activity activity = context.Scope.Find(expression, typeof(Activity)) as Activity;

                    DataFieldReference reference = null;
                    // A target found under an activity becomes an activity-instance reference.
                    // Otherwise it is treated as a workflow variable and keeps its column name.
                    if (activity == null)
                    {
                        reference = new WorkflowVariableDataFieldReference(target, column.ColumnName);
                    }
                    else
                    {
                        reference = new ActivityInstanceDataFieldReference(target);
                    }

                    item.TargetField = reference;

                    items.Add(item);
                }
            }

            // Because of the deferred reset, an exception on any row leaves the previous mappings
            // in place.
            subWorkflowActivity.SubWorkflowToMainWorkflow.Clear();
            foreach (var mapping in items)
                subWorkflowActivity.SubWorkflowToMainWorkflow.Add(mapping);
        }
    }
}
