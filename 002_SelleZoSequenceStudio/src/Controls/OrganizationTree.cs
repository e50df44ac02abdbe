/*
 * Shows the organization group hierarchy as a lazily loaded tree backed by the workflow engine's
 * OBS service. On the first request only the root group and, when enabled, the context menus are
 * created. Child groups are fetched per node through server callbacks when that node expands.
 * Dragging a group onto another asks the service to move it and then updates the tree in place,
 * and the Delete menu item removes a group through the service. Outcomes and failures reach the
 * user as browser alerts registered as startup scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.Administration;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web;
using System.ComponentModel;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Controls
{
    public sealed class OrganizationTree : RadTreeView
    {
        #region Constants

        /// <summary>
        /// Virtual path prefix for node icons; each node's image is this prefix plus the file name.
        /// </summary>
        private const string imageUrl = "~/Administration/Resources/OrganizationTree/Images/";

        #endregion

        #region Private properties

        private IObsService ObsService
        {
            get { return (Engine as IServiceProviderEx).GetService<IObsService>(); }
        }

        private IWorkflowEngine Engine
        {
            get
            {
                // Pages deriving from AdministrationPage supply their own engine; any other page
                // uses the one held by WorkflowEngineHttpModule.
                return this.Page is AdministrationPage ? ((AdministrationPage)this.Page).Engine : Sequence.Web.WorkflowEngineHttpModule.Engine;
            }
        }

        #endregion
        
        #region Public properties

        [Browsable(true)]
        public bool EnableContextMenu
        {
            get
            {
                // Defaults to false, and that default is written into view state on first read.
                if (ViewState["EnableContextMenu"] == null)
                    ViewState["EnableContextMenu"] = false;
                return (bool)(ViewState["EnableContextMenu"]);
            }
            set
            {
                ViewState["EnableContextMenu"] = value;
            }

        }
    
        #endregion

        #region Private properties

        private SelleZo.Sequence.Security.AuthenticatedUser User
        {
            // Queried from the engine on every access rather than cached.
            get { return Engine.GetCurrentUser(); }
        }

        #endregion

        #region Overriden methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Skin = "AdministrationTree";
            EnableNodeTextHtmlEncoding = true;

            // Handlers are attached on every request, postbacks included, because event
            // subscriptions are not kept in view state.
            NodeExpand += OrganizationTree_NodeExpand;
            NodeDrop += new RadTreeViewDragDropEventHandler(OrganizationTree_NodeDrop);
            ContextMenuItemClick += new RadTreeViewContextMenuEventHandler(OrganizationTree_ContextMenuItemClick);
            EnableEmbeddedSkins = false;

            // Menus and the root node are built only on the first request; on postbacks the tree's
            // nodes are restored from its own state.
            if (!Page.IsPostBack)
            {
                if (EnableContextMenu)
                {
                    OrganizationTreeMenuBuilder treeMenuBuilder = new OrganizationTreeMenuBuilder(Engine);
                    ContextMenuBuilder<RadTreeViewContextMenu>.Construct(treeMenuBuilder);
                    ContextMenus.AddRange(treeMenuBuilder.GetContextMenus().Cast<RadTreeViewContextMenu>());
                }
                LoadRootOrganization();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Publishes the tree's client ID, the application root URL and the encoded delete
            // confirmation text as global script variables for client code.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "register",
                                                 String.Format("var OrganizationTreeViewId =\"{0}\";\nvar applicationPath=\"{1}\";\nvar approveDelete = \"{2}\";\n", this.ClientID, ResolveUrl("~"), RsAlerts.ApproveDelete.JavaScriptEncode()), true);
        }

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Expand node event, creates child nodes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OrganizationTree_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            //Populate tree node with child elements
            LoadNode(e.Node);
        }

        /// <summary>
        /// Move group to another location
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OrganizationTree_NodeDrop(object sender, RadTreeNodeDragDropEventArgs e)
        {
            try
            {
                RadTreeNode sourceNode = e.SourceDragNode;
                RadTreeNode destNode = e.DestDragNode;

                int sourceGroupId = 0;
                int destinationGroupId = 0;
                // Both node values must parse as group IDs; otherwise nothing moves and a failure
                // alert is shown.
                if (int.TryParse(sourceNode.Value, out sourceGroupId) && int.TryParse(destNode.Value, out destinationGroupId))
                {
                    bool success = ObsService.MoveGroup(sourceGroupId, destinationGroupId);
                    if (success)
                    {
                        //remove drag node
                        sourceNode.ParentNode.Nodes.Remove(sourceNode);
                        //if dest node was not loaded load all the nodes and select new.
                        if (!destNode.Expanded && destNode.ExpandMode != TreeNodeExpandMode.ClientSide)
                        {
                            LoadNode(destNode);
                            destNode.ExpandMode = TreeNodeExpandMode.ClientSide;
                            sourceNode = destNode.Nodes.FindNodeByValue(sourceNode.Value);
                        }
                            //if dest node was loaded selected node into correct location
                        else
                        {
                            // In an already loaded destination, the moved node goes before the
                            // first child whose text sorts after it, e.g. children "Alpha" and
                            // "Gamma" put "Beta" at index 1.
                            int insertionIndex = 0;
                            foreach (RadTreeNode node in destNode.Nodes)
                            {
                                if (node.Text.CompareTo(sourceNode.Text) > 0)
                                {
                                    insertionIndex = node.Index;
                                    break;
                                }
                            }
                            destNode.Nodes.Insert(insertionIndex,sourceNode);
                        }
                        destNode.Expanded = true;
                        //Select new node
                        sourceNode.Selected = true;

                        ShowMessage(String.Format(RsAlerts.GroupWasMoved, sourceNode.Text, destNode.Text));
                    }
                    else
                        ShowMessage(RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup"));
                }
                else
                    ShowMessage(RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup"));
                
            }
            catch(Exception ex)
            {
                // The exception message is tried as a resource key, so known service errors show a
                // localized alert; any other message falls back to the generic move failure text.
                string resourceValue = RsAlerts.ResourceManager.GetString( ex.Message ) ?? RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup");
                ShowMessage(resourceValue);
            }
        }

        /// <summary>
        /// Performs context menu click action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OrganizationTree_ContextMenuItemClick(object sender, RadTreeViewContextMenuEventArgs e)
        {
            // Only the Delete item is handled; the group is deleted through the service before its
            // node leaves the tree.
            if (e.MenuItem.Value == "Delete")
            {
                int id=0;
                Int32.TryParse(e.Node.Value, out id);
                ObsService.DeleteGroup(id, false);
                e.Node.Remove();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads root level of organization hierarchy
        /// </summary>
        private void LoadRootOrganization()
        {
            // Only the first group of the "TOP" subtree becomes the root; if the service returns
            // none, the tree stays empty.
            Group group = ObsService.GetObsSubTree(User.UserId, "TOP", false).FirstOrDefault();
            if (group != null)
            {
                // Create root node.
                RadTreeNode node = new RadTreeNode(group.DisplayName, group.GroupId.ToString());
                node.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                node.ImageUrl = imageUrl + "organizationTree.png";
                node.DataItem = group;
                node.EnableContextMenu = EnableContextMenu;
                if (EnableContextMenu)
                {
                    // The access check decides whether the root gets a menu, and its result is
                    // also written lowercased into the node's allowed attribute for client script.
                    var isAccessAllowed = IsAccessAllowed(group.GroupId);
                    if (isAccessAllowed)
                    {
                        node.ContextMenuID = "RootNodeContextMenu";
                    }

                    node.Attributes["allowed"] = isAccessAllowed.ToString().ToLower();
                    node.EnableContextMenu = EnableContextMenu && isAccessAllowed;
                }
                // The root cannot be dragged, so it is never a move source.
                node.AllowDrag = false;
                Nodes.Add(node);
            }
        }

        /// <summary>
        /// Load groups.
        /// </summary>
        /// <param name="node"></param>
        private void LoadNode(RadTreeNode node)
        {
            // Check parent group id.
            var obsEntries = ObsService.GetObsSubTree(User.UserId, "a" + node.Value, false);
            // Each child is set to callback expansion so its own children load only when it is
            // expanded, and it is marked allowed without any access check.
            foreach (Group obsEntry in obsEntries)
            {
                // Create obs node.
                RadTreeNode nodeObs = new RadTreeNode(obsEntry.DisplayName, obsEntry.GroupId.ToString());
                nodeObs.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                nodeObs.ImageUrl = imageUrl + "organizationTree.png";
                nodeObs.DataItem = obsEntry;
                nodeObs.EnableContextMenu = EnableContextMenu;
                nodeObs.Attributes["allowed"] = bool.TrueString.ToLower();
                if (EnableContextMenu)
                {
                    nodeObs.ContextMenuID = "NodeContextMenu";
                }
                node.Nodes.Add(nodeObs);
            }
        }

        private void ShowMessage(string message)
        {
            // The message is JavaScript-encoded before being placed in the alert string; with the
            // fixed "alert" key, a second call in the same request is not registered again.
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", String.Format("alert(\"{0}\");\n", message.JavaScriptEncode()), true);
        }

        private bool IsAccessAllowed(int groupId)
        {
            var obsInternalService = (Engine as IServiceProviderEx).GetService<IObsInternalService>();
            // Administrators always pass; anyone else must be a manager of the group within the
            // OBS hierarchy.
            return User.IsAdministrator || obsInternalService.IsGroupManagerOfGroupInObsHierarchy(User.UserId, groupId);
        }
        #endregion

    }
}
