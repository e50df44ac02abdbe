/*
 * Shows the organization's group hierarchy as a tree loaded lazily from the OBS service. On the
 * first request OnLoad builds context menus from XML when they are enabled and adds the root
 * group. Each expand callback then fetches one level of children. Dropping a group on another
 * moves it through the service and repositions the node, and the Delete menu item removes the
 * group and its node. Outcomes of a move are reported as browser alerts registered as startup
 * scripts.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.CodeDom;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Properties;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Storage;
using SelleZo.Sequence.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web;

namespace SelleZo.Sequence.Design.Web.UI
{
    public sealed class OrganizationTree : RadTreeView
    {
        private const String imageUrl = "~/Administration/Resources/OrganizationTree/Images/";
        private IObsService ObsService
        {
            get
            {
                return Engine.GetService<IObsService>();
            }
        }

        /// <summary>
        /// Resolved on every access: the hosting AdministrationPage's engine when there is one,
        /// otherwise the module-wide engine. ObsService and User follow the same choice.
        /// </summary>
        private IWorkflowEngine Engine
        {
            get
            {
                var administrationPage = Page as AdministrationPage;
                if (administrationPage != null)
                {
                    return administrationPage.Engine;
                }
                return WorkflowEngineHttpModule.Engine;
            }
        }

        [Browsable(true)]
        public Boolean EnableContextMenu
        {
            get
            {
                if (ViewState["EnableContextMenu"] == null)
                {
                    ViewState["EnableContextMenu"] = false;
                }
                return (Boolean)ViewState["EnableContextMenu"];
            }
            set
            {
                ViewState["EnableContextMenu"] = value;
            }
        }

        private AuthenticatedUser User
        {
            get
            {
                return Engine.GetCurrentUser();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Skin = "AdministrationTree";
            EnableNodeTextHtmlEncoding = true;
            // Attached on every load, postbacks included, because event subscriptions do not
            // persist between requests and expand, drop and click events arrive on later requests.
            NodeExpand += OrganizationTree_NodeExpand;
            NodeDrop += OrganizationTree_NodeDrop;
            ContextMenuItemClick += OrganizationTree_ContextMenuItemClick;
            EnableEmbeddedSkins = false;

            // Menus and the root node are built only on the first request; postbacks do not
            // rebuild them here.
            if (!Page.IsPostBack)
            {
                if (EnableContextMenu)
                {
                    var contextMenuBuilder = new OrganizationTreeContextMenuBuilder();
                    contextMenuBuilder.BuildContextMenus();
                    ContextMenus.AddRange(contextMenuBuilder.ContextMenus);
                }

                LoadRootOrganization();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Publishes the tree's client ID, the application root path and the script-encoded
            // delete confirmation text as global script variables.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "register", string.Format(
@"var OrganizationTreeViewId =""{0}"";
var applicationPath=""{1}"";
var approveDelete = ""{2}"";
",ClientID,ResolveUrl("~"), RsAlerts.ApproveDelete.JavaScriptEncode()), true);

        }

        private void OrganizationTree_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            LoadNode(e.Node);
        }

        private void OrganizationTree_NodeDrop(object sender, RadTreeNodeDragDropEventArgs e)
        {
            try
            {
                var source = e.SourceDragNode;
                var dest = e.DestDragNode;

                Int32 groupId = 0;
                Int32 parentGroupId = 0;
                
                // Node values hold group IDs. If either value fails to parse as an integer,
                // nothing moves and the failure alert is shown.
                if (Int32.TryParse(source.Value, out groupId) &&
                    Int32.TryParse(dest.Value, out parentGroupId))
                {
                    if (ObsService.MoveGroup(groupId, parentGroupId))
                    {
                        source.ParentNode.Nodes.Remove(source);                        

                        // A destination that was never loaded gets its children from the service,
                        // and these now include the moved group. The node is therefore looked up
                        // there rather than inserted, which avoids a duplicate. ClientSide then
                        // keeps a later expand from loading the children again.
                        if (!dest.Expanded && dest.ExpandMode != TreeNodeExpandMode.ClientSide)
                        {
                            LoadNode(dest);
                            dest.ExpandMode = TreeNodeExpandMode.ClientSide;
                            source = dest.Nodes.FindNodeByValue(source.Value);
                        }
                        else
                        {
                            // Inserts the node before the first child whose text sorts after the
                            // source, or at the end when none does. For example, with children
                            // Audit and Sales, a source named HR goes to index 1.
                            int index = dest.Nodes.Count;
                            foreach (RadTreeNode node in dest.Nodes)
                            {
                                if (node.Text.CompareTo(source.Text) > 0)
                                {
                                    index = node.Index;
                                    break;
                                }
                            }
                            dest.Nodes.Insert(index, source);
                        }

                        dest.Expanded = true;
                        source.Selected = true;
                        ShowMessage(String.Format(RsAlerts.GroupWasMoved, source.Text, dest.Text));
                    }
                    else
                    {
                        ShowMessage(RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup"));
                    }
                }
                else
                {
                    ShowMessage(RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup"));
                }
            }
            catch(Exception exc)
            {
                // The exception message is tried as a resource key, so known errors show localized
                // text; anything else falls back to the generic move failure.
                var error = RsAlerts.ResourceManager.GetString(exc.Message) ?? RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup");
                ShowMessage(error);
            }
        }

        private void OrganizationTree_ContextMenuItemClick(object sender, RadTreeViewContextMenuEventArgs e)
        {
            var menuItemValue = e.MenuItem.Value;
            // Only Delete is handled. An unparsable node value leaves groupId at 0, which is still
            // passed on. The node is removed only after DeleteGroup returns, so if that call
            // throws the node stays.
            if (menuItemValue == "Delete")
            {
                var groupId = 0;
                Int32.TryParse(e.Node.Value, out groupId);
                ObsService.DeleteGroup(groupId, false);
                e.Node.Remove();   
            }
        }

        private void LoadRootOrganization()
        {
            // Takes the first group of the TOP subtree for the current user; when there is none,
            // the tree stays empty.
            var group = ObsService.GetObsSubTree(User.UserId, "TOP", false).FirstOrDefault();
            if (group != null)
            {
                var node = new RadTreeNode(group.DisplayName, group.GroupId.ToString());
                node.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                node.ImageUrl = imageUrl + "organizationTree.png";                
                node.DataItem = group;
                node.EnableContextMenu = EnableContextMenu;
                if (EnableContextMenu)
                {
                    // The allowed attribute goes to the client as true or false. The root's menu
                    // is enabled only when both the tree setting and the access check allow it.
                    var isAllowed = IsAccessAllowed(group.GroupId);
                    if (isAllowed)
                    {
                        node.ContextMenuID = "RootNodeContextMenu";
                    }
                    node.Attributes["allowed"] = isAllowed.ToString().ToLower();
                    node.EnableContextMenu = EnableContextMenu && isAllowed;
                }
                node.AllowDrag = false;
                Nodes.Add(node);
            }
        }

        private void LoadNode(RadTreeNode node)
        {
            // Builds the subtree query key from the node value, prefixed with "a".
            var nodeValue = "a" + node.Value;
            // For a node value of 42 the service is asked for a42. Each child is
            // ServerSideCallBack, so the tree loads one level per expand. Children are marked
            // allowed and get NodeContextMenu without an access check of their own.
            foreach (var group in ObsService.GetObsSubTree(User.UserId, nodeValue, false))
            {
                var childNode = new RadTreeNode(group.DisplayName, group.GroupId.ToString());
                childNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                childNode.ImageUrl = imageUrl + "organizationTree.png";
                childNode.DataItem = group;
                childNode.EnableContextMenu = EnableContextMenu;
                childNode.Attributes["allowed"] = "true";
                if (EnableContextMenu)
                {                    
                    childNode.ContextMenuID = "NodeContextMenu";                    
                }
                node.Nodes.Add(childNode);
            }            
        }

        private void ShowMessage(String message)
        {
            // The message is script-encoded before going into the alert string. Because the key is
            // fixed, only the first alert registered in a request is emitted.
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", 
                String.Format("alert(\"{0}\");\n", message.JavaScriptEncode()), true);
        }

        private Boolean IsAccessAllowed(Int32 groupId)
        {
            var obsService = Engine.GetService<IObsInternalService>();
            // Administrators pass without the OBS service being asked; for anyone else the result
            // comes from IsGroupManagerOfGroupInObsHierarchy for that user and group.
            return User.IsAdministrator || obsService.IsGroupManagerOfGroupInObsHierarchy(User.UserId, groupId);
        }
    }
}
