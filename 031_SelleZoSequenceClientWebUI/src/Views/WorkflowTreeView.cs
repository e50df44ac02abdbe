/*
 * Shows the workflow hierarchy as an ASP.NET TreeView whose nodes carry a right-click menu of
 * workflow commands. On the first PreRender after construction or Invalidate, it copies the
 * WorkflowHierarchyViewModel's RootNode into TreeNodes and saves each node's command list in
 * ViewState, keyed by node value. Each node's span gets an oncontextmenu handler that builds menu
 * HTML through the inline weTree_generateMenu script, and a menu click posts back
 * "cmd:<command>:<value path>". RaisePostBackEvent turns that into a selection of the node.
 * OnSelectedNodeChanged then passes the selected value to the model and runs its context-menu or
 * navigation command.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI.WidgetCalendar;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Client.Commands;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.Models;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Client.Web.Utils;
    using SelleZo.Sequence.Client.Web.UI.Commands;
    using SelleZo.Sequence.Client.Web.WorkflowExplorer;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Web.Utility;

    using Client = SelleZo.Sequence.Client;


    public class WorkflowTreeView : TreeView, IWorkflowTreeUIView
    {
        /// <summary>
        /// Node type handed out by CreateNode, so each node PopulateNodes builds wraps its text in
        /// a span that carries its value and, when commands were saved for that value, a
        /// context-menu handler.
        /// </summary>
        class WorkflowTreeNode : TreeNode
        {
            WorkflowTreeView tree;

            internal WorkflowTreeNode(WorkflowTreeView tree)
            {
                this.tree = tree;
            }

            protected override void RenderPreText(HtmlTextWriter writer)
            {
                string commands;

                // Commands are looked up by the node's own Value, the same key PopulateNodes saved
                // them under; a node with no commands gets a plain span.
                if (!tree.SavedCommands.TryGetValue(this.Value, out commands))
                {
                    commands = string.Empty;
                }

                if (commands.Length > 0)
                {
                    string dir = tree.IsRightToLeft ? "rtl" : "ltr";

                    // For commands "'Abort','RollBack'", UniqueID "ctl00$tree", ValuePath "1/2"
                    // and left-to-right text, this gives showmenu(event,
                    // weTree_generateMenu(['Abort','RollBack'], 'ctl00$tree', '1/2',
                    // 'ltr'),'ltr');return false; and return false keeps the browser's own menu
                    // from opening.
                    string handler = "showmenu(event, " +
                        "weTree_generateMenu(" +
                            "[" + commands + "], " +
                            "'" + HttpUtility.JavaScriptStringEncode(tree.UniqueID) + "', " +
                            "'" + HttpUtility.JavaScriptStringEncode(this.ValuePath) + "', " +
                            "'" + dir + "'" +
                        ")," +
                        "'" + dir + "'" +
                    ");return false;";

                    // The whole handler is attribute-encoded because it goes inside a
                    // double-quoted HTML attribute; the strings inside it were already escaped for
                    // their single-quoted JavaScript literals.
                    writer.Write("<span workflowTreeNodeId=\"" + HttpUtility.HtmlAttributeEncode(this.Value) + "\" oncontextmenu=\"" +
                        HttpUtility.HtmlAttributeEncode(handler) + "\">");
                }
                else
                {
                    writer.Write("<span workflowTreeNodeId=\"" + HttpUtility.HtmlAttributeEncode(this.Value) + "\">");
                }
            }

            protected override void RenderPostText(HtmlTextWriter writer)
            {
                writer.Write("</span>");
            }
        }

        public WorkflowTreeView()        
        {
         
        }

        /// <summary>
        /// Read through as-casts to WorkflowHierarchyViewModel, so any other value makes the tree
        /// behave as if it had no model.
        /// </summary>
        public object DataContext
        {
            get;
            set;
        }

        #region Properties
        /// <summary>
        /// Base URL for node icons and for the context-menu images written into the inline script.
        /// </summary>
        public string ImagesLocaltion
        {
            get { return Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/Tree/Images/"; }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Kept in ViewState so the tree is built from the model once rather than on every
        /// postback; Invalidate resets it.
        /// </summary>
        bool IsInitialized
        {
            get
            {
                return ViewState.Get<bool>("IsInitialized");
            }
            set
            {
                ViewState.Set("IsInitialized", value);
            }
        }

        bool IsRightToLeft
        {
            get { return SelleZo.Sequence.Globalization.GlobalizationInfo.Current.IsRightToLeft; }
        }

        Dictionary<string, string> SavedCommands
        {
            get
            {
                // When ViewState holds no dictionary yet, a new one is stored there, so later Add
                // calls go into state that travels with the page.
                Dictionary<string, string> commands = ViewState.Get<Dictionary<string, string>>("SavedCommands");

                if (commands == null)
                {
                    commands = new Dictionary<string, string>();
                    ViewState.Set("SavedCommands", commands);
                }

                return commands;
            }
        }
        #endregion

        #region IUIView Members

        /// <summary>
        /// Empties the nodes, their child state and the command map, then clears IsInitialized so
        /// the next PreRender rebuilds the tree from the model.
        /// </summary>
        public void Invalidate()
        {
            Nodes.Clear();
            ClearChildViewState();
            SavedCommands.Clear();

            Visible = true;
            IsInitialized = false;
        }

        protected override TreeNode CreateNode()
        {
            return new WorkflowTreeNode(this);
        }

        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            base.OnSelectedNodeChanged(e);

            // RaisePostBackEvent fills SelectedCommand for menu postbacks; a non-empty value runs
            // the context-menu command, otherwise navigation to the node's content runs.
            WorkflowHierarchyViewModel model = DataContext as WorkflowHierarchyViewModel;

            if(model != null)
            {
                model.SelectedValue = this.SelectedValue;

                if(!string.IsNullOrEmpty(model.SelectedCommand))
                {
                    model.ExecuteContextMenuCommand.Execute(null);
                }
                else
                {
                    model.NavigateToContentCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Accepts two argument forms. One is the TreeView's own, where the first character is
        /// skipped and the rest HTML-decoded; the other is "cmd:&lt;command&gt;:&lt;path&gt;" from
        /// the context menu, where the path uses '/'. Either way, the node is found and selected
        /// again through the base "s" action.
        /// </summary>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            // A disabled tree ignores postbacks, and an empty argument names no node.
            if (!IsEnabled)
            {
                return;
            }

            if (eventArgument.Length == 0)
            {
                return;
            }

            string value = null;

            if (eventArgument.StartsWith("cmd:"))
            {
                // "cmd:RollBack:1/2" splits into ["RollBack", "1/2"], and the path becomes "1\2",
                // the backslash form the other branch receives.
                string[] splitted = eventArgument.Substring(4).Split(':');
                WorkflowHierarchyViewModel model = DataContext as WorkflowHierarchyViewModel;
                if (model != null)
                {
                    model.SelectedCommand = splitted[0];
                }
                value = splitted[1].Replace('/', '\\');
            }
            else
            {
                value = HttpUtility.HtmlDecode(eventArgument.Substring(1));
            }

            // FindNode takes the '/'-separated value path, so both forms are converted back before
            // the lookup; an unknown path does nothing.
            TreeNode node = FindNode(value.Replace('\\', '/'));

            if (node != null)
            {
                // Deselecting first lets the base select below treat even the current node as
                // newly selected.
                if (node.Selected)
                {
                    node.Selected = false;
                }

                if (eventArgument.StartsWith("cmd:"))
                {
                    // A menu command must select the node even when its SelectAction is None, for
                    // example when its default command cannot execute. The action is switched to
                    // Select only for the base call and restored in finally, even if a handler
                    // throws.
                    TreeNodeSelectAction previousSelectAction = node.SelectAction;

                    switch (previousSelectAction)
                    {
                        case TreeNodeSelectAction.Select:
                        case TreeNodeSelectAction.SelectExpand:
                            break;
                        default:
                            node.SelectAction = TreeNodeSelectAction.Select;
                            break;
                    }

                    try
                    {
                        // "s" plus the backslash path is the select form the base TreeView
                        // handles, which leads to OnSelectedNodeChanged.
                        base.RaisePostBackEvent("s" + value);
                    }
                    finally
                    {
                        if (previousSelectAction != node.SelectAction)
                        {
                            node.SelectAction = previousSelectAction;
                        }
                    }

                }
                else
                {
                    base.RaisePostBackEvent("s" + value);
                }

            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The build runs once per initialization; later requests keep the nodes the TreeView
            // restored and only register scripts again.
            if (!IsInitialized)
            {
                WorkflowHierarchyViewModel model = DataContext as WorkflowHierarchyViewModel;

                if (model != null && model.RootNode != null)
                {
                    Visible = true;

                    this.CollapseImageToolTip = model.CollapseImageToolTip;

                    this.ExpandImageToolTip = model.ExpandImageToolTip;

                    ShowLines = false;

                    EnableClientScript = true;

                    if (IsRightToLeft)
                    {
                        Attributes.Add("dir", "rtl");
                    }
               
                    // weTree is the class weTree_PropagateContextMenu looks for when it selects
                    // spans.
                    CssClass = "weTree";
                    NodeStyle.CssClass = "weTreeNode";
                    HoverNodeStyle.CssClass = "weTreeNodeHover";
                    SelectedNodeStyle.CssClass = "weTreeNodeSelected";

                    model.RootNode.Populate();
                                        
                    PopulateNodes(model.RootNode, Nodes, model.SelectedValue);
                }
                else
                {
                    // With no model or no root, the tree is hidden, and IsInitialized is still
                    // set, so it stays hidden until Invalidate.
                    Visible = false;
                }

                IsInitialized = true;
            }

            // Scripts are needed on every request that has nodes, including postbacks that skipped
            // the build above.
            if (Nodes.Count > 0)
            {
                RegisterClientScripts();
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Blocks the browser's context menu over the whole tree, not only over the spans that
            // have their own handler.
            Attributes.Add("oncontextmenu", "return false;");
            base.Render(writer);
        }

        /// <summary>
        /// Depth-first copy of one HierarchyItem into a new node under target, followed by its
        /// children unless they load on demand.
        /// </summary>
        void PopulateNodes(HierarchyItem parent, TreeNodeCollection target, string selectedValue)
        {
            TreeNode node = this.CreateNode();

            if (string.IsNullOrEmpty(parent.Title))
            {
                node.Text = string.Empty;
            }
            else
            {
                // TreeNode.Text is written out as markup, so the title is HTML-encoded here.
                node.Text = HttpUtility.HtmlEncode(parent.Title);
            }

            node.Value = parent.Value;
            node.ToolTip = parent.ToolTip;

            // Selects the node only when its value equals selectedValue and the tree does not
            // already report that value as selected.
            if (selectedValue != null && selectedValue == parent.Value && this.SelectedValue != node.Value)
            {
                node.Selected = true;
            }

            string iconId = IsRightToLeft ? parent.RtlIconId : parent.IconId;

            if (!String.IsNullOrEmpty(iconId))
            {
                node.ImageUrl = ImagesLocaltion + iconId;
            }

            // With SelectAction None, clicking the node posts nothing, but RaisePostBackEvent
            // still lets menu commands select it.
            if (parent.DefaultCommand != null && parent.DefaultCommand.CanExecute(false))
            {
                node.SelectAction = TreeNodeSelectAction.Select;
            }
            else
            {
                node.SelectAction = TreeNodeSelectAction.None;
            }

            // Commands ["Abort","RollBack"] are saved as "'Abort','RollBack'". A null value is
            // stored under the empty key, and Add throws ArgumentException if two nodes with
            // commands share a value.
            if (parent.Commands.Count > 0)
            {
                // Using single quotes because commands are serialized to javascript.
                SavedCommands.Add(parent.Value ?? string.Empty, String.Join(",", parent.Commands.Select(c => "'" + c + "'").ToArray()));
            }

            target.Add(node);

            // On-demand items get no children here and keep the TreeView's default expansion; all
            // other items are recursed into and expanded.
            if (parent.PopulateOnDemand)
            {
                node.PopulateOnDemand = parent.PopulateOnDemand;
            }
            else
            {
                foreach (HierarchyItem item in parent.Nodes)
                {
                    PopulateNodes(item, node.ChildNodes, selectedValue);
                }

                node.Expanded = true;
            }
        }

        /// <summary>
        /// Both scripts are keyed by the Page type, so each is written once per page. The inline
        /// script bakes in ImagesLocaltion, the localized labels (HTML-encoded, then made safe for
        /// JavaScript strings) and this tree's ClientID, which names the &lt;ClientID&gt;_Data
        /// object it reads.
        /// </summary>
        void RegisterClientScripts()
        {
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Tree.js", String.Format("<script src=\"{0}\" type=\"text/javascript\"></script>",
                HttpUtility.HtmlAttributeEncode(Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/WorkflowExplorer/JavaScript/Tree.js")), false);

            // weTree_generateMenu escapes the value for use inside the onclick attribute, then
            // adds one row per known command name and skips unknown names. Each link posts
            // "cmd:<name>:<value>" back to the tree, and RollBack and RollBackBranch do so only
            // after a confirm. weTree_PropagateContextMenu runs on document ready and copies each
            // span's oncontextmenu to the image in the element before the span's parent, so
            // right-clicking a node icon opens the same menu.
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "TreeMenuScript", @"

function weTree_generateMenu(commands, src, value, dir)
{
    var menuHtml = '';
    if (commands && commands.length > 0)
    {
        value = String(value).replace(/\\/g, '\\\\').replace(/""/g, '\\""').replace(/&/g, '&amp;').replace(/""/g, '&quot;').replace(/</g, '&lt;').replace(/>/g, '&gt;');
        menuHtml = '<table class=""weTreeContextMenu"" dir=""' + dir + '"">';        
        for (var i = 0; i < commands.length; i++)
        {
            switch (commands[i])
            {
                case ""CreateMessage"":
                    menuHtml += '<tr><td style=""height:16px;width:16px""><img src=""" + ImagesLocaltion + @"notif.gif"" style=""height:16px;width:16px"" alt=""""/></td><td><a href=""javascript://"" onclick=""__doPostBack(&quot;' + src + '&quot;, &quot;cmd:CreateMessage:' + value + '&quot;)"";>" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("CreateMessage")), true) + @"</a></td></tr>'
                    break;
                case ""RollBack"":
                    menuHtml += '<tr><td style=""height:16px;width:16px""><img src=""" + ImagesLocaltion + @"rolledback.gif"" style=""height:16px;width:16px"" alt=""""/></td><td><a href=""javascript://"" onclick=""if(confirm(&quot;" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("RollbackAlert")), true) + @"&quot;)){__doPostBack(&quot;' + src + '&quot;, &quot;cmd:RollBack:' + value + '&quot;)}"";>" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("Rollback")), true) + @"</a></td></tr>'
                    break;
                case ""RollBackBranch"":
                    menuHtml += '<tr><td style=""height:16px;width:16px""><img src=""" + ImagesLocaltion + @"rollbackBranch.png"" style=""height:16px;width:16px"" alt=""""/></td><td><a href=""javascript://"" onclick=""if(confirm(&quot;" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("RollbackAlert")), true) + @"&quot;)){__doPostBack(&quot;' + src + '&quot;, &quot;cmd:RollBackBranch:' + value + '&quot;)}"";>" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("RollbackBranch")), true) + @"</a></td></tr>'
                    break;
                case ""Abort"":
                    menuHtml += '<tr><td style=""height:16px;width:16px""><img src=""" + ImagesLocaltion + @"abortwf.gif"" style=""height:16px;width:16px"" alt=""""/></td><td><a href=""javascript://"" onclick=""__doPostBack(&quot;' + src + '&quot;, &quot;cmd:Abort:' + value + '&quot;)"";>" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("Abort")), true) + @"</a></td></tr>'
                    break;
                case ""sysRetryCommand"":
                    menuHtml += '<tr><td style=""height:16px;width:16px""><img src=""" + ImagesLocaltion + @"retryicon.png"" style=""height:16px;width:16px"" alt=""""/></td><td><a href=""javascript://"" onclick=""__doPostBack(&quot;' + src + '&quot;, &quot;cmd:sysRetryCommand:' + value + '&quot;)"";>" + JsUtil.StringToJsValueString(HttpUtility.HtmlEncode(Rs.GetString("Retry")), true) + @"</a></td></tr>'
                    break;
            }
        }
        menuHtml += '</table>'
    }
    return menuHtml; 
}

function weTree_GetSelectedNode()
{
    var weTreeData = " + ClientID + @"_Data;
    return weTreeData.selectedNodeID;
}

function weTree_SetSelectedNode(treeNode)
{
    if(treeNode)
    {
        var weTreeData = " + ClientID + @"_Data;
        TreeView_SelectNode(weTreeData, treeNode,treeNode.id); 
    }
}

function weTree_ClearSelectedNode()
{
    var weTreeData = " + ClientID + @"_Data;
    TreeView_SelectNode(weTreeData, null,'');
}


function weTree_PropagateContextMenu()
{
    var wt = $sq("".weTree span"").each(function()
    {

        var cm = $sq(this).attr(""oncontextmenu"");
        if (cm !== undefined && cm != null)
        {
            var img = $sq(""img"", $sq(this).parent().prev());
            if (img.length > 0)
            {
                if($sq.browser.msie)
                {
                    eval("" var showMenu = function(e) {  ""+String(cm)+"" } "");
                    $sq(img).bind('contextmenu', showMenu);    
                }
                else
                {              
                    $sq(img).attr(""oncontextmenu"",cm);
                }
            }
        }
    });
}

$sq(document).ready(weTree_PropagateContextMenu);
", true);
        }

        #endregion

        #region IWorkflowTreeUIView Members

        string IWorkflowTreeUIView.SelectedValue
        {
            get { return this.SelectedValue; }
        }

        #endregion
    }
}
