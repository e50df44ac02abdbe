/*
 * Builds a workflow's variable list. Picking an expression in a tree adds a variable, editing a
 * repeater caption renames one, and double-clicking removes one. Client actions call __doPostBack
 * aimed at the update panel, which forwards the argument to its parent's RaisePostBackEvent. That
 * method parses "Add", "Update" or "Remove" commands, edits the variables of the session's
 * workflow edit context and rebinds the repeater. The edit context lives in
 * Session["EditContext"], is cleared on each first load, survives postbacks, and is committed and
 * cleared by SaveData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    /// <summary>
    /// Postbacks aimed at this panel's UniqueID are handed to its immediate parent when that parent
    /// implements IPostBackEventHandler; otherwise the argument is dropped.
    /// </summary>
    public class PostBackEventHandlerUpdatePanel : UpdatePanel, IPostBackEventHandler
    {
        public void RaisePostBackEvent(string eventArgument)
        {
            IPostBackEventHandler parentPostback = this.Parent as IPostBackEventHandler;
            if (parentPostback != null)
            {
                parentPostback.RaisePostBackEvent(eventArgument);
            }
        }
    }

    public class ExpressionFieldsWizardUserControl : BaseControls.WorkflowControl, IPostBackEventHandler
    {
        protected ScriptManager ScriptManager2;
        protected SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTreeView WfExpTreeView;
        protected PostBackEventHandlerUpdatePanel PostBackEventHandlerUpdatePanel1;
        protected Repeater expFields;
        protected HtmlTableCell tdText;

        public bool Searchable { get; set; }

        public bool Propagates { get; set; }

        /// <summary>
        /// The context is created from the current workflow on first use and cached in the session.
        /// Every postback therefore works on one uncommitted edit context until SaveData.
        /// </summary>
        SelleZo.Sequence.Runtime.WorkflowEditContext EditContext
        {
            get
            {
                if (Session["EditContext"] == null)
                    Session["EditContext"] = DesignService.RequestEditContext(base.Workflow);

                return Session["EditContext"] as Runtime.WorkflowEditContext;
            }
        }

        /// <summary>
        /// Either flag yields a fresh list copy of the workflow's variables. Its order is the index
        /// order used by repeater rows and by the Update and Remove commands.
        /// </summary>
        public List<WorkflowVariable> listWfVariable
        {
            get
            {
                if (Propagates)
                    return WorkflowVariables.ToList();
                else
                    if (Searchable)
                    return WorkflowVariables.ToList();
                else
                    return null;
            }

        }

        public WorkflowVariableCollection WorkflowVariables
        {
            get
            {
                Workflow wf = EditContext.RootWorkflowElement as Workflow;
                return wf.Variables;
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // A fresh visit discards any edit context left in the session, so editing starts from
            // the stored workflow.
            if (!IsPostBack)
                Session["EditContext"] = null;

            // Selecting a tree node posts "Add,<expression>" to the panel.
            WfExpTreeView.OnClientNodeSelected = "function AddWfVariable(exp){ __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','Add,'+exp);}";

            if (Searchable)
            {
                // Quick-search mode relabels the instruction text and hides activity, statistics
                // and workflow properties from the tree.
                tdText.InnerHtml = tdText.InnerHtml.Replace("propagation", "quick search");
                WfExpTreeView.ExcludeActivityProperties = true;
                WfExpTreeView.ExcludeStatistics = true;
                WfExpTreeView.ExcludeWorkflowProperties = true;                
            }
            // The handler is attached before LoadData so that it runs during this bind.
            expFields.ItemDataBound += new RepeaterItemEventHandler(expFields_ItemDataBound);
            LoadData();
        }

        private void expFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            // Changing a caption posts "Update,<text>,<index>". Double-clicking the caption or the
            // field posts "Remove,<text>,<index>", where the index is the row's position from
            // LoadData.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ((TextBox)e.Item.FindControl("txtCaption")).Attributes.Add("onchange", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','Update,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
                ((TextBox)e.Item.FindControl("txtCaption")).Attributes.Add("ondblclick", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','Remove,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
                ((TextBox)e.Item.FindControl("txtField")).Attributes.Add("ondblclick", " __doPostBack('" + PostBackEventHandlerUpdatePanel1.UniqueID + "','Remove,'+this.value+'," + ((DataRowView)e.Item.DataItem).Row["index"] + "')");
            }

        }

        private void LoadData()
        {
            DataView dv = new DataView();
            dv.Table = new DataTable("table");
            dv.Table.Columns.Add("index");
            dv.Table.Columns.Add("exp");
            dv.Table.Columns.Add("name");
            for (int count = 0; count < listWfVariable.Count; count++)
            {
                dv.Table.Rows.Add(count.ToString(), listWfVariable[count].SourceValue.ToString(), listWfVariable[count].Name);
            }
            expFields.DataSource = dv;
            expFields.DataBind();
        }

        private void AddWfVariable(string exp)
        {
            // The variable is added before the expression is analysed. Its name is the data field
            // name when the expression refers to one, and the expression text otherwise.
            WorkflowVariable wfv = new WorkflowVariable();

            WorkflowVariables.Add(wfv);
            var expInfo = SelleZo.Sequence.Expressions.SqExpressionAnlyzer.Analyze(exp, Workflow, null);
            wfv.SourceValue = exp;

            if (expInfo.HasDataField)
                wfv.Name = expInfo.DataFieldName;
            else
                wfv.Name = exp;

        }

        private void UpdateWfVariable(string text, int index)
        {
            // The row index is resolved against a fresh list copy, and the equal element is then
            // looked up in the collection and renamed.
            WorkflowVariable wfv = WorkflowVariables.Where(x => x.Equals(listWfVariable.ElementAt(index))).FirstOrDefault();
            wfv.Name = text;
        }

        private void RemoveWfVariable(int index)
        {
            WorkflowVariables.Remove(listWfVariable.ElementAt<WorkflowVariable>(index));
        }

        public void SaveData()
        {
            // Submit, dispose and clear must happen in this order, so the next access builds a new
            // context rather than reusing the disposed one.
            EditContext.SubmitChanges();
            EditContext.Dispose();
            Session["EditContext"] = null;

        }


        protected void OnWfExpTreeViewRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            e.RuntimeArguments = new object[] { base.Workflow };
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // The last part is the index, and everything between the command and the index is
            // rejoined with commas. For example, "Update,Total,Net,2" gives the text "Total,Net"
            // and index 2.
            string[] args = eventArgument.Split(',');
            int index;
            switch (args[0])
            {
                case "Add": AddWfVariable(args[1]); break;
                case "Update":
                    int.TryParse(args[args.Length - 1], out index);
                    UpdateWfVariable(string.Join(",", args, 1, args.Length - 2), index);
                    break;
                case "Remove":
                    int.TryParse(args[args.Length - 1], out index);
                    RemoveWfVariable(index);
                    break;
            }

            // The repeater is rebound after every command so row indexes match the new order.
            LoadData();
        }
    }
}
