/*
 * Shows a workflow instance's activity log in a web dialog window, with print and close buttons.
 * The log is a collapsible tree of actions, each drawn with the executor's avatar, name, action
 * text and a relative date. CreateChildControls builds the tree's root level from the
 * ProcessWallViewModel data for the root workflow instance. Nodes whose record names a subflow are
 * populated on demand: expanding one raises TreeNodePopulate, which loads that subflow's records
 * as children. OnLoad forces child controls early so the tree and its handler are in place.
 * OnPreRender adds client script and a theme stylesheet, and Render chooses the CSS class by text
 * direction.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.WorkflowActivityLog.Formatting;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Views.Resources;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Client.Web.Resources;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    [WebDialogWindowOptions(typeof(ProcessWallView))]
    public class ProcessWallView : Panel, IProcessWallUIView, INamingContainer, IWebDialogWindowOptionsProvider, IWebDialogWindow
    {
        TreeView logTreeView;
        ProcessWallViewModel model;

        public object DataContext
        {
            get { return this.model; }
            // Any value that is not a ProcessWallViewModel is stored as null.
            set { this.model = value as ProcessWallViewModel; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Creates the tree during load, so it exists with its populate handler attached before
            // later page stages need it.
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The tree is built first so logTreeView is ready to be placed inside the scroll and
            // trace panels below.
            this.BuildTree();

            Panel containerPanel = new Panel();
            this.Controls.Add(containerPanel);
            containerPanel.CssClass = "sqpwScrollContainer";

            Panel sqpwTraceContainer = new Panel();
            sqpwTraceContainer.CssClass = "sqpwTraceContainer";
            containerPanel.Controls.Add(sqpwTraceContainer);

            sqpwTraceContainer.Controls.Add(logTreeView);

            Panel buttonsPanel = new Panel();
            buttonsPanel.CssClass = "sqpwButtonsContainer";
            this.Controls.Add(buttonsPanel);

            Button printButton = new Button();
            printButton.Text = this.model.PrintText;
            // Both buttons run only client script and return false, so they never post back.
            printButton.OnClientClick = "window.print(); return false;";
            printButton.CssClass = "sqpwButton sqpwPrintButton";
            buttonsPanel.Controls.Add(printButton);

            Button closeButton = new Button();
            closeButton.Text = this.model.CloseText;
            closeButton.OnClientClick = "window.close(); return false;";
            closeButton.CssClass = "sqpwButton sqpwCloseButton";
            buttonsPanel.Controls.Add(closeButton);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Once the document is ready, this sizes the trace to the window height minus 144
            // pixels. It also tags the first and last action tables so the edge actions can be
            // styled.
            string script = @"
                $sq(document).ready(function () {
                var height = $sq(window).height();
                    $sq("".sqpwTrace"").height(height - 144);
                    $sq("".weView .sqpwAction>table:first"").addClass(""sqpwFirstAction"");
                    $sq("".weView .sqpwAction>table:last"").addClass(""sqpwLastAction"");
                });
               ";

            Page.ClientScript.RegisterStartupScript(typeof(Page), "ready", script, true);


            // Try to add the common styles
            ControlCollection cc = this.Page.Header != null ? this.Page.Header.Controls : this.Page.Controls;

            // cc is the head element's controls when the page has a server-side head, otherwise
            // the page's own root controls.
            if (cc != null)
            {
                HtmlLink link = new HtmlLink();
                link.ID = "ProcessWall";
                link.Attributes.Add("href", string.Format("{0}ProcessWall/default.css", PathUtil.ThemePath));
                link.Attributes.Add("type", "text/css");
                link.Attributes.Add("rel", "stylesheet");
                cc.Add(link);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Right-to-left cultures add weViewRtl alongside weView.
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                this.CssClass = "weView weViewRtl";
            }
            else
            {
                this.CssClass = "weView";
            }

            base.Render(writer);
        }

        void BuildTree()
        {
            logTreeView = new TreeView();
            logTreeView.ID = "logTreeView";
            logTreeView.CssClass = "sqpwTrace";
            logTreeView.NodeStyle.CssClass = "sqpwAction";

            // ExpandDepth 0 starts every node collapsed. Root nodes come directly from the root
            // workflow instance. Children of PopulateOnDemand nodes are requested from the client,
            // through TreeNodePopulate, when the node is first expanded.
            logTreeView.ExpandDepth = 0;
            logTreeView.ShowExpandCollapse = true;
            this.PopulateTree(null, this.model.WorkflowInstance.Id);
            logTreeView.PopulateNodesFromClient = true;
            logTreeView.TreeNodePopulate += new TreeNodeEventHandler(OnLogTreeNodePopulate);
        }

        /// <summary>
        /// A value of "-1" marks an action without a subflow, so the node stays a leaf. Any other
        /// value is a subflow instance id, and that node is loaded when expanded.
        /// </summary>
        LogTreeNode CreateNode(Int64 workflowInstanceId, string value, DateTime actionDate, IWorkflowLogFormatter formatter, string actionKey, int actionExecutorId, int actionOriginalExecutorId, object[] arguments)
        {
            string actionString = this.GetActionString(workflowInstanceId,  formatter, actionKey, arguments);

            LogTreeNode node = new LogTreeNode(this.model, actionString, value, actionDate, actionExecutorId, actionOriginalExecutorId);

            if (value != "-1")
            {
                node.PopulateOnDemand = true;
            }

            return node;
        }


        /// <summary>
        /// Tree node that carries the executor and action date and wraps its text in a two-row
        /// table when rendered.
        /// </summary>
        class LogTreeNode : TreeNode
        {
            public LogTreeNode(ProcessWallViewModel model, string text, string value, DateTime date, int userId, int originalUserId)
                : base(text, value)
            {
                this.Model = model;
                this.ActionDate = date;
                this.UserId = userId;

                // A user id of 0, which is also what a failed id parse yields, skips the lookup
                // and leaves UserName null.
                if (userId != 0)
                {
                    SelleZo.Sequence.Obs.User user = WorkflowRuntime.Engine.GetService<IObsService>().GetUserByUserId(userId);
                    if (user != null)
                    {
                        this.UserName = user.DisplayName;
                        // When the action was done on someone else's behalf, ByOnBehalfText gets
                        // the original user's name as {0} and the executor's name as {1}.
                        if (userId != originalUserId
                            && originalUserId != 0)
                        {
                            SelleZo.Sequence.Obs.User originalUser = WorkflowRuntime.Engine.GetService<IObsService>().GetUserByUserId(originalUserId);
                            if (originalUser != null)
                            {
                                this.UserName = string.Format(model.ByOnBehalfText, originalUser.DisplayName, user.DisplayName);
                            }
                        }
                    }
                }


                // The text arrives HTML-encoded from GetActionString, so it is decoded for the
                // tooltip.
                this.ToolTip = string.Format("{0} {1}", this.UserName, HttpUtility.HtmlDecode(text));
                // Text longer than 80 characters is cut to 80 and followed by "..."; for example,
                // 100 characters become 80 plus the ellipsis. The tooltip keeps the full text.
                if (text.Length > 80)
                {
                    this.Text = text.Substring(0, 80) + "...";
                }

                // A no-op script link, so clicking the node neither navigates nor posts back.
                this.NavigateUrl = "javascript:void(0);";
                this.Target = "_self";
            }

            public ProcessWallViewModel Model { get; set; }
            public DateTime ActionDate { get; set; }
            public int UserId { get; set; }
            public string UserName { get; set; }

            /// <summary>
            /// Opens a table, its first row, the avatar cell spanning two rows and the user-name
            /// cell, then lets the base write the node text inside that cell. RenderPostText must
            /// close these tags in reverse order.
            /// </summary>
            protected override void RenderPreText(HtmlTextWriter writer)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                // Begin first row
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Write user avatar
                writer.AddAttribute(HtmlTextWriterAttribute.Rowspan, "2");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "45px");

                writer.RenderBeginTag(HtmlTextWriterTag.Td);


                writer.AddAttribute(HtmlTextWriterAttribute.Width, "40");
                writer.AddAttribute(HtmlTextWriterAttribute.Height, "40");
                // The avatar is requested from the picture handler at 40 by 40 pixels using UserId
                // as given, including 0.
                writer.AddAttribute(HtmlTextWriterAttribute.Src, string.Concat("DisplayUserPicture.axd?userId=", UserId, "&width=40&height=40"));
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "sqpwUserPic");
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();

                writer.RenderEndTag(); //end Td



                // Write user name
                writer.RenderBeginTag(HtmlTextWriterTag.Td);

                // user name div
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "sqpwUserCell");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(HttpUtility.HtmlEncode(this.UserName));
                writer.RenderEndTag();

                base.RenderPreText(writer);
            }

            /// <summary>
            /// Closes the name cell and first row opened in RenderPreText, writes a second row
            /// holding the relative date, then closes the table.
            /// </summary>
            protected override void RenderPostText(HtmlTextWriter writer)
            {
                base.RenderPostText(writer);

                writer.RenderEndTag(); //end Td

                writer.RenderEndTag(); //end Tr

                // Begin second row
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Write action date description
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "sqpwActionDateCell");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write(HttpUtility.HtmlEncode(this.CalculateTimeAgo(this.ActionDate)));

                writer.RenderEndTag(); //end Td
                writer.RenderEndTag(); //end Tr
                writer.RenderEndTag(); // end Table


            }

            /// <summary>
            /// Compares calendar dates only, so the time of day does not affect which case applies.
            /// The same day gives TodayAtText with the short time, and one day back gives
            /// YesterdayAtText. Two to six days back gives DaysAgoText with the count, for example
            /// 3. Older dates in the current year show month and day, while earlier years and
            /// future dates show the short date.
            /// </summary>
            string CalculateTimeAgo(DateTime date)
            {
                TimeSpan dateDiff = Model.CurrentUserTime.Date - date.Date;
                double daysDiff = dateDiff.TotalDays;
                if (daysDiff >= 0)
                {
                    if (daysDiff == 0)
                    {
                        return string.Format(Model.TodayAtText, date.ToString("t"));
                    }

                    if (daysDiff == 1)
                    {
                        return string.Format(Model.YesterdayAtText, date.ToString("t"));
                    }

                    if (daysDiff < 7)
                    {
                        return string.Format(Model.DaysAgoText, daysDiff);
                    }

                    // daysDiff is reused here to hold the difference in years.
                    daysDiff = Model.CurrentUserTime.Year - date.Year;
                    if (daysDiff == 0)
                    {
                        return date.ToString("m");
                    }
                }

                return date.ToString("d");
            }
        }

        /// <summary>
        /// Adds one node per log record of the given instance: as roots when parentNode is null,
        /// otherwise as children of the expanded node. An id of zero or less adds nothing.
        /// </summary>
        void PopulateTree(TreeNode parentNode, Int64 workflowInstanceId)
        {
            if (workflowInstanceId > 0)
            {
                using (ObjectDataReader dr = this.model.GetProcessWallData(workflowInstanceId))
                {
                    foreach (ObjectDataRecord dataRecord in dr)
                    {
                        // Stays "-1" unless the record names a subflow, whose id then becomes the
                        // node's value for on-demand loading.
                        string nextPageId = "-1";

                        string subflowId = dataRecord["SubflowId"].ToString();
                        string actionKey = dataRecord["ActionKey"].ToString();
                        string actionName = dataRecord["ActionName"].ToString();
                        DateTime actionDate = (DateTime)dataRecord["ActionDate"];
                        object[] arguments = (object[])dataRecord["Arguments"];
                        var formatter = (IWorkflowLogFormatter)dataRecord["Formatter"];

                        int actionExecutorId;
                        // An id that cannot be parsed stays 0, which means no user name is looked
                        // up.
                        int.TryParse(dataRecord["ActionExecutorId"].ToString(), out actionExecutorId);

                        int actionOriginalExecutorId;
                        int.TryParse(dataRecord["ActionOriginalExecutorId"].ToString(), out actionOriginalExecutorId);

                        if (!String.IsNullOrEmpty(subflowId) && subflowId != "-1")
                        {
                            nextPageId = subflowId;
                        }

                        LogTreeNode node = this.CreateNode(workflowInstanceId, nextPageId, actionDate, formatter, actionKey, actionExecutorId, actionOriginalExecutorId, arguments);
                        if (parentNode == null)
                        {
                            this.logTreeView.Nodes.Add(node);
                        }
                        else
                        {
                            parentNode.ChildNodes.Add(node);
                        }
                    }
                }

                return;
            }

        }

        /// <summary>
        /// Runs when the client expands a node marked PopulateOnDemand; the node's value is the
        /// subflow instance id. A value that does not parse gives 0, so PopulateTree adds no
        /// children.
        /// </summary>
        protected void OnLogTreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            int workflowInstanceId;
            int.TryParse(e.Node.Value, out workflowInstanceId);
            this.PopulateTree(e.Node, workflowInstanceId);
        }


        /// <summary>
        /// Looks up the format string by actionKey. It then lets the record's formatter fill it
        /// using the workflow instance, or falls back to string.Format with the record's arguments.
        /// The result is HTML-encoded because it becomes node text, and LogTreeNode decodes it for
        /// the tooltip.
        /// </summary>
        private string GetActionString(Int64 workflowInstanceId, IWorkflowLogFormatter formatter, string actionKey, object[] arguments)
        {
            string actionString = null;
            string actionFormat = this.model.GlobalResourceProvider.GetResourceString(actionKey);

			var workflowExecutionService = WorkflowRuntime.Engine.GetService<Runtime.IWorkflowExecutionService>();
			var workflowInstance = workflowExecutionService.GetWorkflowInstance(workflowInstanceId);

			if (formatter != null)
            {
				actionString = formatter.Format(null, actionFormat, workflowInstance, arguments);
			}
            else
            {
				actionString = string.Format(actionFormat, arguments);
			}

			return HttpUtility.HtmlEncode(actionString);
		}

        WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(IServiceProvider serviceProvider)
        {
            WebDialogWindowOptions options = new WebDialogWindowOptions();

            // Expects the active controller to be a WorkflowController. Its instance id goes into
            // the query string in invariant form, and the window is 700 by 500.
            WorkflowController controller = serviceProvider.GetService<IWorkflowExplorer>().ActiveController as WorkflowController;

            options.Url = PathUtil.RuntimeDialogUrl;
            options.QueryString["workflowInstanceId"] = controller.WorkflowInstance.Id.ToString(CultureInfo.InvariantCulture);
            options.QueryString["view"] = "ProcessWallView";
            options.Width = Unit.Pixel(700);
            options.Height = Unit.Pixel(500);

            return options;
        }

        string IWebDialogWindow.Title
        {
            get
            {
                return this.model.WindowTitleText;
            }
        }

        string IWebDialogWindow.HeaderText
        {
            get
            {
                return this.model.WindowTitleText;
            }
        }

        string IWebDialogWindow.HeaderImage
        {
            get
            {
                return "Wall.png";
            }
        }

        string IWebDialogWindow.HeaderRtlImage
        {
            get
            {
                return "Wall.png";
            }
        }
    }
}
