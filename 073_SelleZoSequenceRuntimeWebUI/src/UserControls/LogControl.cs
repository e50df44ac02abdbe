/*
 * User control that shows a workflow instance's activity log as a tree whose subflow branches load
 * lazily, with print and close buttons that act only in the browser. The instance id lives in view
 * state, and the child controls are built during load. Building them fetches the root rows from
 * the activity log view service for that id. Each row becomes a LogTreeNode, and a row with a
 * subflow id stores that id as its node value and loads on demand. When such a node expands, the
 * TreeView's populate event reloads rows for the subflow id under that node.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence;
using SelleZo.Sequence.Runtime.Web.UI.Localization;

using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime.Web.UI.UserControls;
using SelleZo.Sequence.Views.WorkflowActivityLog.Formatting;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Diagnostics;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Web;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public class LogControl : PortalBaseUserControl
    {
        /// <summary>
        /// Created anew by BuildTree each time the child controls are built; the populate handler
        /// adds nodes to this instance.
        /// </summary>
        TreeView logTreeView;

        public long WorkflowInstanceId
        {
            get
            {
                var o = ViewState["WorkflowInstanceId"];
                // An unset value reads as 0, which makes PopulateTree add no nodes, so the tree
                // stays empty.
                return o != null ? (long)o : 0;
            }
            set { ViewState["WorkflowInstanceId"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Makes sure the tree and its populate handler exist by the load stage rather than
            // only when rendering.
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The tree of activities
            BuildTree();

            // Build the actual user control
            Panel scrollContainer = new Panel();
            // The tree sits inside a trace panel inside a scroll panel, and the buttons panel
            // follows the scroll panel as a sibling.
            Controls.Add(scrollContainer);
            scrollContainer.CssClass = "sqpwScrollContainer";

            Panel traceContainer = new Panel();
            traceContainer.CssClass = "sqpwTraceContainer";
            scrollContainer.Controls.Add(traceContainer);
            traceContainer.Controls.Add(logTreeView);

            Panel buttons = new Panel();
            buttons.CssClass = "sqpwButtonsContainer";
            Controls.Add(buttons);

            var printButton = new Button();
            printButton.Text = RsManager.GetString("Print");
            // Returning false stops the postback, so print and close happen only on the client.
            printButton.OnClientClick = "window.print(); return false;";
            printButton.CssClass = "sqpwButton";
            buttons.Controls.Add(printButton);

            var closeButton = new Button();
            closeButton.Text = RsManager.GetString("Close");
            closeButton.OnClientClick = "window.close(); return false;";
            closeButton.CssClass = "sqpwButton";
            buttons.Controls.Add(closeButton);
        }

        private void BuildTree()
        {
            logTreeView = new TreeView();
            logTreeView.ID = "logTreeView";
            logTreeView.AddCssClass("sqpwTrace");
            logTreeView.NodeStyle.AddCssClass("sqpwAction");
            // Depth 0 shows only the collapsed root nodes, and branches fill in when expanded.
            logTreeView.ExpandDepth = 0;
            logTreeView.ShowExpandCollapse = true;

            // A null parent sends the loaded rows into logTreeView.Nodes as roots.
            PopulateTree(null, WorkflowInstanceId);

            // Lets a PopulateOnDemand node fetch its children through a client callback, which
            // raises TreeNodePopulate.
            logTreeView.PopulateNodesFromClient = true;
            logTreeView.TreeNodePopulate += new TreeNodeEventHandler(OnLogTreeNodePopulate);
        }

        private LogTreeNode CreateNode(long workflowInstanceId, string value, DateTime actionDate, IWorkflowLogFormatter formatter, string actionKey, int actionExecutorId, int actionOriginalExecutorId, object[] arguments)
        {
            var node = new LogTreeNode(GetActionString(workflowInstanceId, formatter, actionKey, arguments), value, actionDate, actionExecutorId, actionOriginalExecutorId);
            // Value "-1" marks a plain action. Only other values, which are subflow ids, get an
            // expand control and trigger loading.
            if (value != "-1")
                node.PopulateOnDemand = true;

            return node;
        }

        private string GetActionString(long workflowInstanceId, IWorkflowLogFormatter formatter, string actionKey, object[] arguments)
        {
            string actionText = null;
            // The resource text for actionKey serves as the format. The row's formatter fills it
            // with the workflow instance and arguments, or string.Format does when there is no
            // formatter.
            string format = RsManager.GetString(actionKey);

            // The workflow instance is looked up once for every node built.
            var wfInstance = WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            if (formatter != null)
            {
                actionText = formatter.Format(null, format, wfInstance, arguments);
            }
            else
            {
                actionText = string.Format(format, arguments);
            }

            // Encoded so action text is shown literally inside the tree's markup.
            return HttpUtility.HtmlEncode(actionText);
        }

        /// <summary>
        /// Append children nodes by using parent node and its ID to fetch children nodes from the activity log view
        /// </summary>
        private void PopulateTree(TreeNode parentNode, long workflowInstanceId)
        {
            // Ids of 0 or less add nothing; these come from an unset instance or an unparsable
            // node value.
            if (workflowInstanceId > 0)
            {
                // The reader is disposed once every row has been turned into a node.
                using (var data = GetTreeData(workflowInstanceId))
                {
                    foreach (ObjectDataRecord row in data)
                    {
                        var nodeValue = "-1";
                        var subflowid = row["SubflowId"].ToString();
                        var actionKey = row["ActionKey"].ToString();
                        var actionName = row["ActionName"].ToString();
                        var actionDate = (DateTime)row["ActionDate"];
                        var arguments = (object[])row["Arguments"];
                        var formatter = (IWorkflowLogFormatter)row["Formatter"];
                        var actionExecutorId = 0;
                        // A value that doesn't parse as int leaves the id at 0, which the node
                        // treats as no user.
                        int.TryParse(row["ActionExecutorId"].ToString(), out actionExecutorId);
                        var actionOriginalExecutorId = 0;
                        int.TryParse(row["ActionOriginalExecutorId"].ToString(), out actionOriginalExecutorId);
                        // For example, SubflowId 42 gives node value "42" and an expandable node,
                        // while an empty value or "-1" keeps "-1".
                        if (!string.IsNullOrEmpty(subflowid) && subflowid != "-1")
                            nodeValue = subflowid;

                        var node = CreateNode(workflowInstanceId, nodeValue, actionDate, formatter, actionKey, actionExecutorId, actionOriginalExecutorId, arguments);

                        // Root rows go on the tree itself, and rows loaded for an expanded node
                        // become its children.
                        if (parentNode == null)
                        {
                            logTreeView.Nodes.Add(node);
                        }
                        else
                        {
                            parentNode.ChildNodes.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Query the activity log view to return all logs which are associated with instanceId
        /// </summary>
        private ObjectDataReader GetTreeData(long instanceId)
        {
            if (instanceId > 0)
            {
                // Returns null when the id isn't positive, the service is missing, or its settings
                // are not the activity log kind.
                var viewService = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowActivityLogViewService>();
                if (viewService != null)
                {
                    // The as cast yields null for any other settings type, which skips the query.
                    var settings = viewService.CreateViewSettings() as WorkflowActivityLogViewSettings;
                    if (settings != null)
                    {
                        settings.WorkflowInstanceId = instanceId;

                        return viewService.GetView(settings);
                    }
                }
            }

            return null;
        }

        protected void OnLogTreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            int parentID;
            // The subflow id is parsed as int, so a value outside int range or one that isn't
            // numeric leaves parentID 0 and adds no children.
            bool result = int.TryParse(e.Node.Value, out parentID);

            PopulateTree(e.Node, parentID);
        }

        /// <summary>
        /// Tree node carrying who performed an action and when. It wraps the standard node output
        /// in a two-row table.
        /// </summary>
        private class LogTreeNode : TreeNode
        {
            /// <summary>
            /// New activity log node
            /// </summary>
            public LogTreeNode(string text, string value, DateTime date, int userId, int originalUserId)
                : base(text, value)
            {
                ActionDate = date;
                UserId = userId;
                // User id 0 means no executor, so no lookup runs and UserName stays null.
                if (userId != 0)
                {
                    var user = WorkflowRuntime.Engine.GetService<IObsService>().GetUserByUserId(userId);
                    if (user != null)
                    {
                        UserName = user.DisplayName;
                        // For an action done on behalf of someone, ByOnBehalf gets the executor's
                        // name as argument 0 and the original executor's as argument 1.
                        if (userId != originalUserId && originalUserId != 0)
                        {
                            var originalUser = WorkflowRuntime.Engine.GetService<IObsService>().GetUserByUserId(originalUserId);
                            if (originalUser != null)
                            {
                                UserName = string.Format(RsManager.GetString("ByOnBehalf"), user.DisplayName, originalUser.DisplayName);
                            }
                        }
                    }
                }
                // The tooltip keeps the full text while the label is cut to 80 characters plus
                // "...", so a 95-character text shows its first 80.
                ToolTip = text;
                if (text.Length > 80)
                    Text = text.Substring(0, 80) + "...";

                // Clicking a node does nothing and causes no postback.
                NavigateUrl = "javascript:void(0);";
                Target = "_self";
            }

            // Infos of a user
            public DateTime ActionDate { get; set; }
            public int UserId { get; set;  }
            public string UserName { get; set; }

            /// <summary>
            /// Leaves the name cell's Td open so the base node text renders beside the name;
            /// RenderPostText closes it.
            /// </summary>
            protected override void RenderPreText(HtmlTextWriter writer)
            {
                // Open new table
                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                // Start a new row of the table
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Start the perpetrator information
                // Cell 1 (0,0): Perpetrator picture
                writer.AddAttribute(HtmlTextWriterAttribute.Rowspan, "2");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "45px");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                // For example, UserId 7 requests
                // DisplayUserPicture.axd?userId=7&width=40&height=40, a path relative to the
                // current page.
                writer.AddAttribute(HtmlTextWriterAttribute.Src, "DisplayUserPicture.axd?userId=" + UserId + "&width=40" + "&height=40" );
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag(); // Img
                writer.RenderEndTag(); // Td

                // Cell 2 (0,1): Perpetrator name 
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "sqpwUserCell");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(HttpUtility.HtmlEncode(UserName));
                writer.RenderEndTag(); // Span

                // Render the actual information
                base.RenderPreText(writer);
                // Here follows the normal connection information (activity description, subworkflow (this has children) etc.)
            }

            /// <summary>
            /// Must mirror RenderPreText. It closes the name cell and the first row, adds a second
            /// row whose cell sits beside the rowspan-2 picture and holds the relative date, then
            /// closes the table.
            /// </summary>
            protected override void RenderPostText(HtmlTextWriter writer)
            {
                base.RenderPostText(writer);
                writer.RenderEndTag(); // Td
                writer.RenderEndTag();  // Tr

                // Start a new row of the table
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Start the action date and time
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "sqpwActionDateCell");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write(HttpUtility.HtmlEncode(CalculateTimeAgo(ActionDate)));

                writer.RenderEndTag();  // Td
                writer.RenderEndTag();  // Tr

                writer.RenderEndTag(); // Table
            }

            /// <summary>
            /// Compares calendar dates only, in local time. A gap of 0 days gives TodayAt with the
            /// short time, 1 gives YesterdayAt, 2 to 6 gives DaysAgo with the count, and 7 or more
            /// in the same year gives the month-day pattern. An earlier year or a future date gives
            /// the short date.
            /// </summary>
            private string CalculateTimeAgo(DateTime date)
            {
                var now = DateTime.Now;
                // For example, an action on the 3rd viewed on the 8th gives 5 days, so the result
                // is DaysAgo with 5.
                var span = now.Date - date.Date;

                double days = span.TotalDays;

                if (days >= 0)
                {
                    // Today
                    if (days == 0)
                    {
                        return string.Format(RsManager.GetString("TodayAt"), date.ToString("t"));
                    }
                    else if (days == 1)
                    {
                        // Yesterday;
                        return string.Format(RsManager.GetString("YesterdayAt"), date.ToString("t"));
                    }
                    else if (days < 7)
                    {
                        // this week
                        return string.Format(RsManager.GetString("DaysAgo"), days);
                    }
                    else
                    {
                        // this year
                        days = now.Year - date.Year;

                        if (days == 0)
                        {
                            return date.ToString("m");
                        }
                    }
                }

                return date.ToString("d");
            }
        }
    }
}
