/*
 * Edits a workflow's quick-search field list. Picking a tree node adds a field whose value and
 * caption are the expression, captions are edited in a repeater, and double-clicking removes a
 * field. Client events post back through the update panel, which forwards "add", "update" or
 * "remove" commands to RaisePostBackEvent. That method changes the QuickSearchDefinition fields of
 * the workflow in the session edit context and rebinds the repeater. A CheckoutException while
 * loading or editing is shown in a browser alert, and SaveQuickSearchFields commits, disposes and
 * clears Session["EditContext"].
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    public class QuickSearchFieldsWizardUserControl : BaseControls.WorkflowControl, IPostBackEventHandler
    {
        protected ScriptManager ScriptManager2;
        protected ExpressionTreeView WfExpTreeView;
        protected PostBackEventHandlerUpdatePanel PostBackEventHandlerUpdatePanel1;
        protected Repeater expFields;

        /// <summary>
        /// Uses the same "EditContext" session key as the expression-fields control, and is created
        /// on first use.
        /// </summary>
        WorkflowEditContext EditContext
        {
            get
            {
                if (Session["EditContext"] == null)
                    Session["EditContext"] = DesignService.RequestEditContext(base.Workflow);

                return Session["EditContext"] as WorkflowEditContext;
            }
        }

        /// <summary>
        /// Returns null when the edit context's root element is not a Workflow.
        /// </summary>
        WorkflowQuickSearchFieldCollection QuickSearchFields
        {
            get
            {
                Workflow wf = (this.EditContext.RootWorkflowElement as Workflow);
                if (wf != null)
                    return wf.QuickSearchDefinition.Fields;
                else
                    return null;
            }
        }

        /// <summary>
        /// The workflow comes from the hosting page, so this control must sit on a WorkflowPage;
        /// any other page makes the cast throw InvalidCastException.
        /// </summary>
        public override Workflow Workflow
        {
            get
            {
                return ((WorkflowPage)this.Page).Workflow;
            }
        }

        public void SaveQuickSearchFields()
        {
            try
            {
                //ChekIn and Dispose the EditContext and clear the Session Var for next edit
                EditContext.SubmitChanges();
                EditContext.Dispose();
                Session["EditContext"] = null;
            }
            catch { throw; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A fresh visit drops any leftover edit context so editing starts from the stored
            // workflow.
            if (!IsPostBack)
                Session["EditContext"] = null;

            //Attach the JS call on Tree Expression Node selection
            WfExpTreeView.OnClientNodeSelected = "function AddQuickSearchField(exp){ __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','add,'+exp);}";

            // Only activity data fields can be picked, because statistics, activity properties and
            // workflow properties are removed from the tree.
            WfExpTreeView.ExcludeActivityProperties = true;
            WfExpTreeView.ExcludeStatistics = true;
            WfExpTreeView.ExcludeWorkflowProperties = true;  


            LoadExistingQuickSearchFields();
        }

        protected void OnWfExpTreeViewPopulating(object sender, ExpressionTreeNodePopulatingEventArgs e)
        {
            //show only activities with datafield
            if (e.Node is ActivityExpressionTreeNode)
            {
                ActivityExpressionTreeNode node = (ActivityExpressionTreeNode)e.Node;
                // Activity nodes whose activity neither derives from FormActivity nor implements
                // IEntityBoundActivity are cancelled and not shown.
                if (!typeof(FormActivity).IsAssignableFrom(node.Activity.GetType()) &&
                    !typeof(IEntityBoundActivity).IsAssignableFrom(node.Activity.GetType())  )
                {
                    e.Cancel = true;
                }
            }
        }

        protected void OnWfExpTreeViewRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            e.RuntimeArguments = new object[] { this.Workflow };
        }

        #region Repeater Logic

        private void LoadExistingQuickSearchFields()
        {
            try
            {
                DataView dv = new DataView();
                dv.Table = new DataTable("QuickSearchFields");
                dv.Table.Columns.Add("index");
                dv.Table.Columns.Add("expression");
                dv.Table.Columns.Add("caption");
                // The list is materialized once. Each row's index is its position in this list,
                // and update and remove use that position later.
                var qs = QuickSearchFields.ToList<WorkflowQuickSearchField>();
                for (int count = 0; count < QuickSearchFields.Count; count++)
                {
                    dv.Table.Rows.Add(count.ToString(), qs[count].FieldValue.ToString(), qs[count].Caption);
                }
                // This method runs in Page_Load and again after each command, and the handler is
                // attached on every run.
                expFields.ItemDataBound += new RepeaterItemEventHandler(expFields_ItemDataBound);
                expFields.DataSource = dv;
                expFields.DataBind();
            }
            catch (CheckoutException ex)
            {
                // A checkout conflict is shown as an alert and the repeater is left unbound.
                ShowCheckoutExceptionMessage(ex);
            }

        }

        private void expFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ((TextBox)e.Item.FindControl("txtCaption")).Attributes.Add("onchange", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','update,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
                ((TextBox)e.Item.FindControl("txtCaption")).Attributes.Add("ondblclick", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','remove,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
                ((TextBox)e.Item.FindControl("txtField")).Attributes.Add("ondblclick", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','remove,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
            }

        }

        private void AddQuickSearchField(string fieldExpression)
        {
            WorkflowQuickSearchField baseMappingField = new WorkflowQuickSearchField();
            baseMappingField.FieldValue = fieldExpression;
            // The caption starts out equal to the expression and can be changed through the
            // repeater.
            baseMappingField.Caption = fieldExpression;
            QuickSearchFields.Add(baseMappingField);
        }

        private void RemoveQuickSearchField(int index)
        {
            // The row index is resolved against a list copy in the current order. ElementAt throws
            // ArgumentOutOfRangeException for an index past the end.
            WorkflowQuickSearchField baseMappingField = QuickSearchFields.ToList<WorkflowQuickSearchField>().ElementAt<WorkflowQuickSearchField>(index);
            QuickSearchFields.Remove(baseMappingField);
        }

        private void UpdateQuickSearchField(string caption, int index)
        {
            WorkflowQuickSearchField baseMappingField = QuickSearchFields.ToList<WorkflowQuickSearchField>().ElementAt<WorkflowQuickSearchField>(index);
            baseMappingField.Caption = caption;
        }

        #endregion

        #region IPostBackEventHandler Members

        private void ShowCheckoutExceptionMessage(CheckoutException ex)
        {
            // Registering the script against the update panel through ScriptManager delivers the
            // alert with partial-page responses as well.
            ScriptManager.RegisterClientScriptBlock(this.PostBackEventHandlerUpdatePanel1, typeof(UpdatePanel), "ShowError", string.Format("alert({0});", JsUtil.EncloseJsValueString(ex.Message)), true);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            try
            {
                // The last part is the index, and the parts between are rejoined with commas. For
                // example, "update,Last,First,1" gives caption "Last,First" and index 1. A
                // non-numeric index skips the update or remove.
                string[] args = eventArgument.Split(',');
                int index = 0;
                switch (args[0])
                {
                    case "add": AddQuickSearchField(args[1]); break;
                    case "update":
                        if (!int.TryParse(args[args.Length - 1], out index))
                            break;
                        UpdateQuickSearchField(string.Join(",", args, 1, args.Length - 2), index);
                        break;
                    case "remove":
                        if (int.TryParse(args[args.Length - 1], out index))
                            RemoveQuickSearchField(index);
                        break;
                }
            }
            catch (CheckoutException ex)
            {
                ShowCheckoutExceptionMessage(ex);
                // Returning here skips the rebind, so the repeater is not redrawn after a checkout
                // error.
                return;
            }
            LoadExistingQuickSearchFields();
        }

        #endregion
    }

}
