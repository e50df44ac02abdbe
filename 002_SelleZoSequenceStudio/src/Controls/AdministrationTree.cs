/*
 * Builds a server-side administration tree. Each node subclass loads its own children from the
 * workflow engine's services and writes identifying attributes when it renders. On the first
 * request, OnLoad adds the top-level nodes according to the current user's roles. Nodes that
 * expand on the client fill themselves at pre-render, while server-callback nodes fill themselves
 * in OnAdministrationTreeNodeExpand. The rendered attributes, above all NodeType, are read back by
 * CreateItem and CreateTreeNode to rebuild nodes of the right subclass from client state, and
 * OnNodeCreated uses the node type to attach context menus. Drops run PerformDragAndDrop, which
 * calls the administration service before moving nodes in the tree.
 */
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Rad.Web;
using SelleZo.Rad.Web.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Sequence.Studio.Controls
{
    public class AdministrationTree : RadTreeView
    {
        #region Resource Path

        /// <summary>
        /// Folder for node icons. Node classes append a file name such as AD-06.png directly, so
        /// the path must keep its trailing slash.
        /// </summary>
        protected const string imageUrl = "~/Administration/Resources/AdministrationTree/Images/";

        #endregion Resource Path

        #region Properties

        /// <summary>
        /// Resolved from the engine on every access rather than cached. It is used only by
        /// CreateTreeNode to look up workspaces and workflows when rebuilding nodes.
        /// </summary>
        private IWorkflowDefinitionService DefinitionService => Engine.GetService<IWorkflowDefinitionService>();

        #endregion Properties

        #region Protected Properties

        /// <summary>
        /// Each access to the engine, the user or the administration service goes back to
        /// WorkflowEngineHttpModule.Engine, so this control holds none of them between calls.
        /// </summary>
        protected IWorkflowEngine Engine => WorkflowEngineHttpModule.Engine;

        protected AuthenticatedUser User => Engine.GetCurrentUser();

        protected IAdministrationService AdministrationService => Engine.GetService<IAdministrationService>();

        #endregion Protected Properties

        /// <summary>
        /// Event subscriptions are made on every request, postbacks included, because a handler
        /// added in one request is gone in the next. Context menus and top-level nodes are created
        /// only on the first request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Skin = "AdministrationTree";
            this.EnableNodeTextHtmlEncoding = true;
            this.NodeExpand += new RadTreeViewEventHandler(OnAdministrationTreeNodeExpand);
            // These strings name client-side script functions the tree calls. OnPreRender supplies
            // AdministrationTreeViewId and applicationPath as global variables alongside them.
            this.OnClientContextMenuItemClicking = "onClientContextMenuItemClicking";
            this.OnClientContextMenuShowing = "onClientContextMenuShowing";
            this.OnClientDoubleClick = "onClientDoubleClick";
            this.OnClientNodeClicked = "onClientNodeClicked";
            this.OnClientNodeDragStart = "onClientNodeDragStart";
            this.OnClientNodeDropping = "onClientNodeDropping";
            this.OnClientNodeDragging = "onClientNodeDragging";
            this.OnClientLoad = "onClientLoad";
            this.OnClientMouseOver = "onClientMouseOver";
            this.OnClientMouseOut = "onClientMouseOut";
            this.EnableEmbeddedSkins = false;
            this.EnableDragAndDrop = true;
            this.NodeDrop += new RadTreeViewDragDropEventHandler(OnAdministrationTreeNodeDrop);
            if (!Page.IsPostBack)
            {
                var builder = new AdministrationTreeContextMenuBuilder();
                builder.BuildContextMenus();
                ContextMenus.AddRange(builder.ContextMenus);

                // Administrators and developers get the lookup-table container and the solutions
                // node. The container is added first, so it appears above the solutions node.
                if (User.IsAdministrator || User.IsDeveloper)
                {
                    this.AddLookupTablesContainerNode();
                    this.AddSolutionNode();
                }

                // Searches for the value AddLookupTablesContainerNode gives its node, so a user
                // already served by the role check above does not get a second container. Other
                // users get the container only when the service reports table permissions for
                // them, and they never get the solutions node.
                if (Nodes.FindNodeByValue("tbc" + Guid.Empty.ToString()) is null && Engine.GetService<IAdministrationServiceEx>().UserHasPermissionsOnTables(User.UserId))
                {
                    this.AddLookupTablesContainerNode();
                }

                // The workflow root is added for every user, after any lookup-table container and
                // solutions node.
                AddRootWorkspaceNode();
            }
        }

        private void AddRootWorkspaceNode()
        {
            // ClientSide here overrides the ServerSideCallBack mode set in the RootWorkspaceNode
            // constructor. As a result, TreeNode.OnPreRender loads the categories or workspaces
            // during the first render instead of waiting for an expand callback.
            var node = new RootWorkspaceNode
            {
                ContentCssClass = "rtLIRoot",
                ExpandMode = TreeNodeExpandMode.ClientSide
            };
            Nodes.Add(node);
        }

        private void AddLookupTablesContainerNode()
        {
            // The same override as for the root: the constructor sets ServerSideCallBack and the
            // initializer switches it to ClientSide, so the top-level containers and tables load
            // at first render. The node's value becomes tbc followed by the container id, which is
            // what OnLoad searches for.
            var node = new LookupTablesContainerNode(RsText.Administration, Guid.Empty)
            {
                ImageUrl = imageUrl + "AD-05.png",
                ContentCssClass = "rtLIRoot",
                ToolTip = RsText.TreeNodeAdministrationRoot,
                ExpandMode = TreeNodeExpandMode.ClientSide
            };
            Nodes.Add(node);
        }

        /// <summary>
        /// Keeps the ServerSideCallBack mode from its constructor, so the solution list is fetched
        /// only when the user expands it.
        /// </summary>
        private void AddSolutionNode()
        {
            var node = new SolutionsNode()
            {
                ContentCssClass = "rtLIRoot"
            };
            Nodes.Add(node);
        }

        private void OnAdministrationTreeNodeClick(object sender, RadTreeNodeEventArgs e)
        {
            RadTreeNode node = e.Node;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Publishes the tree's client id and the resolved application root as global script
            // variables. Because the registration uses a fixed type and key, ClientScriptManager
            // ignores a second registration with the same pair on the same page.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "register", "var AdministrationTreeViewId='" + ClientID + "'; " +
                                                    "var applicationPath='" + ResolveUrl("~") + "'; ", true);
        }

        /// <summary>
        /// Handles expand callbacks for ServerSideCallBack nodes. Children are loaded through
        /// PopulteNodes, then the node switches to ClientSide so that collapsing and re-expanding
        /// it stays in the browser without another round trip.
        /// </summary>
        protected void OnAdministrationTreeNodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            var node = e.Node as TreeNode;
            if (node != null)
            {
                node.PopulteNodes();
            }

            // Also applies to a node that is not a TreeNode subclass; such a node expands with
            // whatever children it already has.
            e.Node.Expanded = true;
            e.Node.ExpandMode = TreeNodeExpandMode.ClientSide;
        }

        /// <summary>
        /// Attaches a context menu as each node is created. The first AdministrationTreeContextMenu
        /// whose NodeTypeId equals the node's type id, or whose NodeValue equals the node's value
        /// ignoring case, wins. Nodes with no match keep the context menu disabled, as set in the
        /// TreeNode constructor.
        /// </summary>
        protected override void OnNodeCreated(RadTreeNodeEventArgs e)
        {
            base.OnNodeCreated(e);
            var node = e.Node as TreeNode;
            if (node != null)
            {
                var menu = ContextMenus.OfType<AdministrationTreeContextMenu>()
                    .FirstOrDefault(m => m.NodeTypeId == node.NodeType || string.Equals(m.NodeValue, node.Value, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                {
                    node.ContextMenuID = menu.ID;
                    node.EnableContextMenu = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds nodes recorded in the client-state log. When an entry carries an attributes
        /// dictionary, CreateTreeNode builds the node from those values so it becomes the matching
        /// subclass. Entries without one fall back to the base control.
        /// </summary>
        protected override ControlItem CreateItem(ClientStateLogEntry logEntry)
        {
            object attributesObject;
            if (logEntry != null && logEntry.Data != null && logEntry.Data.TryGetValue("attributes", out attributesObject))
            {
                var attributes = attributesObject as IDictionary<string, object>;
                if (attributes != null)
                {
                    return CreateTreeNode(attributes);
                }
            }
            return base.CreateItem(logEntry);
        }

        /// <summary>
        /// Maps the NodeType attribute written by TreeNode.RenderContents back to a subclass and
        /// re-reads the ids each subclass writes in its own RenderContents. Workspace and workflow
        /// nodes need the definition service to find their object. If the object is not found, or
        /// the type id matches none of the branches (as with root workspace and lookup table
        /// nodes), null is returned.
        /// </summary>
        private TreeNode CreateTreeNode(IDictionary<string, object> attributes)
        {
            Guid nodeType = GetAttributeValue<Guid>(attributes, "NodeType");

            // Example: a workspace node rendered under a category carries WorkflowSpaceId and
            // CategoryId, so it is rebuilt with the same category and keeps its
            // ws<space>-<category> value.
            if (nodeType == Cm.WorkspaceNodeTypeId)
            {
                var workflowSpaceId = GetAttributeValue<Guid>(attributes, "WorkflowSpaceId");
                WorkflowSpace workflowSpace;
                if (DefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
                {
                    var categoryId = GetAttributeValue<Guid>(attributes, "CategoryId");
                    return new WorkflowSpaceNode(workflowSpace, categoryId);
                }
            }
            else if (nodeType == Cm.WorkspaceTableContainerNodeTypeId)
            {
                var workflowSpaceId = GetAttributeValue<Guid>(attributes, "WorkflowSpaceId");
                WorkflowSpace workflowSpace;
                if (DefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
                {
                    return new WorkspaceTableContainerNode(workflowSpace);
                }
            }
            else if (nodeType == Cm.WorkflowNodeTypeId)
            {
                var workflowId = GetAttributeValue<Guid>(attributes, "WorkflowId");
                Workflow workflow;
                if (DefinitionService.TryGetWorkflow(workflowId, out workflow))
                {
                    var categoryId = GetAttributeValue<Guid>(attributes, "CategoryId");
                    return new WorkflowNode(workflow, categoryId);
                }
            }
            else if (nodeType == Cm.LookupTablesContainerNodeTypeId)
            {
                // Container, category and solution nodes are rebuilt from the Name attribute and
                // their id alone, without consulting the definition service.
                return new LookupTablesContainerNode(GetAttributeValue<string>(attributes, "Name"), GetAttributeValue<Guid>(attributes, "ContainerId"));
            }
            else if (nodeType == Cm.CategoryNodeTypeId)
            {
                return new CategoryNode(GetAttributeValue<string>(attributes, "Name"), GetAttributeValue<Guid>(attributes, "CategoryId"));
            }
            else if (nodeType == Cm.SolutionNodeTypeId)
            {
                return new SolutionNode(GetAttributeValue<string>(attributes, "Name"), GetAttributeValue<Guid>(attributes, "SolutionId"));
            }
            else if (nodeType == Cm.SolutionsNodeTypeId)
            {
                return new SolutionsNode();
            }
            return null;
        }

        /// <summary>
        /// Reads one attribute and converts it to T; a missing key or null value gives default(T).
        /// For Guid, the value's text is tried with GuidUtil.TryParse, so a Guid held as text (as
        /// RenderContents writes it) is accepted. Otherwise the value is cast directly, which
        /// throws InvalidCastException when its runtime type differs from T.
        /// </summary>
        private T GetAttributeValue<T>(IDictionary<string, object> attributes, string key)
        {
            object value;
            if (attributes.TryGetValue(key, out value) && value != null)
            {
                Guid result;
                if (typeof(T) == typeof(Guid) && GuidUtil.TryParse(value.ToString(), out result))
                {
                    // Boxing through object lets the parsed Guid be cast to the generic T.
                    object obj = result;
                    return (T)obj;
                }
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Only administrators and developers may reorganise the tree. Anyone else sees the denied
        /// message through the page's IUIService implementation, and nothing changes.
        /// </summary>
        private void OnAdministrationTreeNodeDrop(object sender, RadTreeNodeDragDropEventArgs e)
        {
            if (!User.IsAdministrator && !User.IsDeveloper)
            {
                IUIService uiService = Page as IUIService;
                uiService.ShowMessage(RsAlerts.AdministrationTreeActionDenied);
                return;
            }

            RadTreeNode sourceNode = e.SourceDragNode;
            RadTreeNode destNode = e.DestDragNode;

            RadTreeViewDropPosition dropPosition = e.DropPosition;

            // A drop outside any node gives no destination and is ignored.
            if (destNode != null)
            {
                // With one or no selected nodes the dragged node itself is moved. With several,
                // each selected node is passed in.
                if (sourceNode.TreeView.SelectedNodes.Count <= 1)
                {
                    PerformDragAndDrop(sourceNode, destNode);
                }
                else if (sourceNode.TreeView.SelectedNodes.Count > 1)
                {
                    foreach (var node in sourceNode.TreeView.SelectedNodes)
                    {
                        PerformDragAndDrop(node, destNode);
                    }
                }
                // After the moves, the destination is expanded so the moved nodes are visible, and
                // all check boxes in the tree are cleared.
                destNode.Expanded = true;
                sourceNode.TreeView.UncheckAllNodes();
            }
        }

        /// <summary>
        /// Applies one drop. The change goes to the administration service first, and the tree
        /// changes only after the call returns without a name conflict. Source and destination
        /// types that fit none of the three branches below do nothing.
        /// </summary>
        private void PerformDragAndDrop(RadTreeNode sourceNode, RadTreeNode destNode)
        {
            // Starts as Unsupported and is overwritten by each service call. Only NameConflict is
            // tested, so any other result moves the node in the tree.
            var moveResult = MoveResult.Unsupported;
            var uiService = Page as IUIService;
            var rootWorkspaceNode = destNode as RootWorkspaceNode;
            var destCategoryNode = destNode as CategoryNode;
            var sourceCategoryNode = sourceNode as CategoryNode;
            // The category node that currently contains the dragged node. A workspace whose parent
            // is not a category node matches no branch.
            var sourceOwnerCategoryNode = sourceNode.Owner as CategoryNode;
            var sourceWorkflowSpaceNode = sourceNode as WorkflowSpaceNode;

            // Skips dropping a node into its own subtree, which would otherwise make a category
            // its own descendant.
            if (!sourceNode.IsAncestorOf(destNode))
            {
                // First branch: a workspace dropped on a category.
                if (sourceWorkflowSpaceNode != null && destCategoryNode != null && sourceOwnerCategoryNode != null)
                {
                    // A workspace listed under the all-workflows category (CategoryId Guid.Empty)
                    // is added to the destination rather than moved. The original stays in the
                    // all-workflows list, and a clone is shown under the destination.
                    if (sourceOwnerCategoryNode.CategoryId == Guid.Empty)
                    {
                        try
                        {
                            AdministrationService.AddWorkflowSpaceToCategory(sourceWorkflowSpaceNode.WorkflowSpaceId, destCategoryNode.CategoryId);
                            // The Clone override copies the view-state ids that the reflection
                            // copy in TreeNode.Clone cannot reach, so the new node renders the
                            // same workspace.
                            var newWorkflowSpaceNode = sourceWorkflowSpaceNode.Clone();
                            destNode.Nodes.Add(newWorkflowSpaceNode);
                        }
                        catch (Exception ex)
                        {
                            // A database error is recognised by the exception type's full name
                            // ending in SqlException and reported as the workspace already
                            // existing in the destination category. Any other failure shows the
                            // full exception text.
                            if (ex.GetType().FullName.EndsWith("SqlException"))
                            {
                                uiService.ShowMessage(string.Format(RsAlerts.WorkspaceExists, destCategoryNode.Text));
                            }
                            else
                            {
                                uiService.ShowMessage(ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // A workspace already in a specific category is moved from its owner
                            // category to the destination.
                            moveResult = AdministrationService.MoveWorkflowSpaceToCategory(sourceWorkflowSpaceNode.WorkflowSpaceId, sourceOwnerCategoryNode.CategoryId, destCategoryNode.CategoryId);
                            if (moveResult != MoveResult.NameConflict)
                            {
                                DragAndDropUI(sourceWorkflowSpaceNode, destCategoryNode);
                            }
                            else
                            {
                                uiService.ShowMessage(string.Format(RsAlerts.WorkspaceExists, destCategoryNode.Text));
                            }
                        }
                        catch (Exception ex)
                        {
                            uiService.ShowMessage(ex.Message);
                        }
                    }
                }
                else if (sourceCategoryNode != null && destCategoryNode != null)
                {
                    try
                    {
                        // Second branch: a category dropped on another category becomes its child.
                        moveResult = AdministrationService.MoveCategory(sourceCategoryNode.CategoryId, destCategoryNode.CategoryId);
                        if (moveResult != MoveResult.NameConflict)
                        {
                            DragAndDropUI(sourceCategoryNode, destCategoryNode);
                        }
                        else
                        {
                            uiService.ShowMessage(RsAlerts.CategoryExists);
                        }
                    }
                    catch (Exception ex)
                    {
                        uiService.ShowMessage(ex.Message);
                    }
                }
                else if (sourceCategoryNode != null && rootWorkspaceNode != null)
                {
                    try
                    {
                        // Third branch: a category dropped on the workflow root is moved with
                        // Guid.Empty as its new parent, the same id RootWorkspaceNode passes when
                        // loading top-level categories.
                        moveResult = AdministrationService.MoveCategory(sourceCategoryNode.CategoryId, Guid.Empty);
                        if (moveResult != MoveResult.NameConflict)
                        {
                            DragAndDropUI(sourceCategoryNode, rootWorkspaceNode);
                        }
                        else
                        {
                            uiService.ShowMessage(RsAlerts.CategoryExists);
                        }
                    }
                    catch (SqlException)
                    {
                        // Here SqlException is caught by type ahead of the general handler and
                        // reported as a name clash.
                        uiService.ShowMessage(RsAlerts.CategoryExists);
                    }
                    catch (Exception ex)
                    {
                        uiService.ShowMessage(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Moves the existing node object: it is detached from its current owner and then added
        /// under the destination, so the same instance, with its children, ends up in the new
        /// place.
        /// </summary>
        private void DragAndDropUI(TreeNode sourceNode, TreeNode destNode)
        {
            sourceNode.Owner.Nodes.Remove(sourceNode);
            destNode.Nodes.Add(sourceNode);
        }

        #region Tree Nodes

        /// <summary>
        /// Base for every node in this tree. Each subclass supplies a type id (rendered as NodeType
        /// and used to rebuild nodes and match context menus) and a factory used by Clone. Children
        /// are loaded by overriding LoadChildrenNodes. That method runs from PopulteNodes on an
        /// expand callback, or from OnPreRender for client-side nodes that are still empty.
        /// </summary>
        private abstract class TreeNode : RadTreeNode, ICloneable
        {
            #region Tree Nodes

            #region Abstracts

            protected internal abstract Guid NodeType { get; }

            /// <summary>
            /// Returns a blank instance of the concrete type for Clone to fill, which is why each
            /// subclass here keeps a parameterless constructor.
            /// </summary>
            protected abstract TreeNode CreateTreeNode();

            #endregion Abstracts

            #region Ctors

            /// <summary>
            /// Chains to ServerSideCallBack mode with empty text and value, so a subclass that sets
            /// no mode loads its children only when expanded.
            /// </summary>
            public TreeNode()
                : this(TreeNodeExpandMode.ServerSideCallBack) { }

            public TreeNode(TreeNodeExpandMode mode)
                : this(string.Empty, string.Empty, mode) { }

            public TreeNode(string text, string value, TreeNodeExpandMode mode)
                : base(text, value)
            {
                this.ExpandMode = mode;
                // Context menus, drag and drop start disabled. OnNodeCreated and the subclass
                // constructors turn on what each node type needs.
                this.EnableContextMenu = false;
                this.AllowDrop = false;
                this.AllowDrag = false;
            }

            #endregion Ctors

            #region Properties

            protected IWorkflowEngine Engine => WorkflowEngineHttpModule.Engine;

            protected IObsService ObsService => Engine.GetService<IObsService>();

            protected IWorkflowDefinitionService DefinitionService => Engine.GetService<IWorkflowDefinitionService>();

            protected IAdministrationServiceEx AdministrationServiceEx => Engine.GetService<IAdministrationServiceEx>();

            protected IAdministrationService AdministrationService => Engine.GetService<IAdministrationService>();

            protected AuthenticatedUser User => Engine.GetCurrentUser();

            /// <summary>
            /// Kept in view state so it survives postbacks, with ReadOnly passed as the fallback
            /// when nothing is stored. The lookup-table node constructors set it from the user's
            /// roles.
            /// </summary>
            public MenuPermissions MenuPermission
            {
                get => ViewState.Get<MenuPermissions>("MenuPermission", MenuPermissions.ReadOnly);
                protected set => ViewState.Set<MenuPermissions>("MenuPermission", value);
            }

            #endregion Properties

            #region Methods

            /// <summary>
            /// The entry point used by the tree's expand handler; it runs the subclass's
            /// LoadChildrenNodes.
            /// </summary>
            internal void PopulteNodes()
            {
                LoadChildrenNodes();
            }


            /// <summary>
            /// Empty by default, so nodes that do not override it, such as workflows and tables,
            /// have nothing to load.
            /// </summary>
            protected virtual void LoadChildrenNodes() { }

            #endregion Methods

            #endregion Tree Nodes

            #region Overrides

            /// <summary>
            /// Writes the type id in upper case as the NodeType attribute, which CreateTreeNode
            /// reads back. Subclasses set their own attributes before calling this method.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["NodeType"] = this.NodeType.ToString().ToUpper();
                base.RenderContents(writer);
            }

            /// <summary>
            /// Client-side nodes get no expand callback, so an empty one is filled here just before
            /// rendering and shown expanded. Nodes that already have children are not loaded again.
            /// A node whose load yields nothing is tried again on the next render.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);

                if (this.ExpandMode == TreeNodeExpandMode.ClientSide && this.Nodes.Count == 0)
                {
                    LoadChildrenNodes();
                    this.Expanded = true;
                }
            }

            /// <summary>
            /// A failure while restoring child view state is traced through DiagnosticUtility and
            /// swallowed, so the tree still renders with whatever state was restored.
            /// </summary>
            protected override void LoadChildViewState(object viewState)
            {
                try
                {
                    base.LoadChildViewState(viewState);
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.Designtime.TraceErrorEvent(ex.Message);
                }
            }

            #endregion Overrides

            #region ICloneable Members

            public override string Text
            {
                get { return base.Text; }
                set { base.Text = value; }
            }

            /// <summary>
            /// Makes a deep copy. The concrete type comes from CreateTreeNode, then public writable
            /// properties, attributes and children are copied. TypeDescriptor lists public
            /// properties only, so subclasses override Clone to copy their private or privately set
            /// view-state ids.
            /// </summary>
            public virtual TreeNode Clone()
            {
                // Create a new instance of the real type
                var clone = CreateTreeNode();

                // Copy over all the properties
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(clone.GetType()))
                {
                    // ID is skipped so the clone does not take over the source's control id.
                    if (pd.Name != "ID")
                    {
                        if (pd.Name == "Font")
                        {
                            // special handling to copy the font
                            clone.Font.CopyFrom(Font);
                        }
                        else if (!pd.IsReadOnly)
                        {
                            // Read-only properties cannot be assigned and keep the values set by
                            // the clone's constructor.
                            pd.SetValue(clone, pd.GetValue(this));
                        }
                    }
                }

                // Copy over all the attributes
                foreach (string key in this.Attributes.Keys)
                {
                    // Attributes include those written at the last render, such as NodeType and
                    // the ids.
                    clone.Attributes[key] = this.Attributes[key];
                }

                // Copy over all the child nodes
                foreach (TreeNode childNode in this.Nodes)
                {
                    // Each child is cloned through its own override, so the whole subtree is
                    // copied recursively.
                    clone.Nodes.Add(childNode.Clone());
                }

                return clone;
            }

            #endregion
        }

        /// <summary>
        /// Folder of lookup tables. Depending on its container id, it lists either the workspaces
        /// that have tables, or the tables and nested containers the administration service returns
        /// for that id.
        /// </summary>
        private class LookupTablesContainerNode : TreeNode
        {
            #region Ctors

            public LookupTablesContainerNode()
            {
                this.AllowDrop = false;
                this.AllowDrag = false;
            }

            /// <summary>
            /// Administrators and developers get ReadWrite menus; everyone else gets ReadOnly.
            /// </summary>
            public LookupTablesContainerNode(string name, Guid value)
            {
                this.ContainerId = value;
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                this.Text = name;
                this.Value = "tbc" + this.ContainerId.ToString();
                this.MenuPermission = (User.IsAdministrator || User.IsDeveloper) ? MenuPermissions.ReadWrite : MenuPermissions.ReadOnly;
                this.AllowDrop = false;
                this.AllowDrag = false;
            }

            #endregion Ctors

            #region Properties

            /// <summary>
            /// Held in view state so LoadChildrenNodes still knows which container to read after a
            /// postback or expand callback.
            /// </summary>
            private Guid ContainerId
            {
                get => ViewState.Get<Guid>("ContainerId");
                set => ViewState.Set<Guid>("ContainerId", value);
            }

            #endregion Properties

            #region Overrides

            protected internal override Guid NodeType
            {
                get { return Cm.LookupTablesContainerNodeTypeId; }
            }

            protected override void LoadChildrenNodes()
            {
                // One fixed container id switches to listing workspaces. Each workspace the
                // service returns for the user, and the definition service can resolve, becomes a
                // WorkspaceTableContainerNode; unresolved ids are skipped.
                if (this.ContainerId == new Guid("F5FC85C5-419F-43A9-9553-A751306676C6"))
                {
                    using (var dataReader = AdministrationServiceEx.GetWorkspacesWithTables(User.UserId))
                    {
                        while (dataReader.Read())
                        {
                            WorkflowSpace workflowSpace;
                            if (DefinitionService.TryGetWorkflowSpace(dataReader.Get<Guid>("WorkflowSpaceId"), out workflowSpace))
                            {
                                this.Nodes.Add(new WorkspaceTableContainerNode(workflowSpace));
                            }
                        }
                    }
                }
                else
                {
                    // Every other container reads its child rows for the current user. A
                    // ResourceManager over RsText resolves tooltip keys, while names go through
                    // RsTableNames.
                    using (var dataReader = AdministrationServiceEx.GetTablesAdministartionTree(User.UserId, this.ContainerId))
                    {
                        var rm = new System.Resources.ResourceManager(typeof(RsText));

                        while (dataReader.Read())
                        {
                            string tableName = dataReader.Get<string>("fldName");
                            string tableQueryPath = dataReader.Get<string>("fldQueryPath");
                            Guid tableId = dataReader.Get<Guid>("fldGuid");
                            int tableTypeId = dataReader.Get<byte>("fldType");

                            // Names with a resource entry are shown localised. A name without one,
                            // for which GetString returns null, is shown as stored.
                            tableName = RsTableNames.ResourceManager.GetString(tableName) ?? tableName;
                            // fldType 1 marks a nested container, which takes the row's id as its
                            // own container id. Any other value is treated as a table carrying its
                            // query path.
                            if (tableTypeId == 1)
                            {
                                // then it is a container
                                var tableNode = new LookupTablesContainerNode(tableName, tableId);
                                var tableToolTipKey = dataReader.Get<string>("fldTooltipKeyName");
                                if (!string.IsNullOrEmpty(tableToolTipKey))
                                {
                                    // When rm has no entry for the key, GetString returns null and
                                    // the node shows no tooltip.
                                    tableNode.ToolTip = rm.GetString(tableToolTipKey);
                                }
                                this.Nodes.Add(tableNode);
                            }
                            else
                            {
                                // then it is a table
                                var tableNode = new LookupTableNode(tableName, tableId, tableQueryPath);
                                this.Nodes.Add(tableNode);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// ContainerId and Name are the attributes CreateTreeNode reads back to rebuild this
            /// node.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["ContainerId"] = this.ContainerId.ToString();
                Attributes["Name"] = this.Text;
                base.RenderContents(writer);
            }

            /// <summary>
            /// ContainerId has a private setter, so the reflection copy in the base misses it and
            /// it is copied here.
            /// </summary>
            public override TreeNode Clone()
            {
                var clone = (LookupTablesContainerNode)base.Clone();
                clone.ContainerId = this.ContainerId;
                return clone;
            }

            protected override TreeNode CreateTreeNode()
            {
                return new LookupTablesContainerNode();
            }

            #endregion
        }

        /// <summary>
        /// Lists the lookup tables of one workspace. The workspace is held in a readonly field set
        /// only by the second constructor, not in view state.
        /// </summary>
        private class WorkspaceTableContainerNode : TreeNode
        {
            private readonly WorkflowSpace workflowSpace;

            #region Ctors

            public WorkspaceTableContainerNode()
            {
            }

            public WorkspaceTableContainerNode(WorkflowSpace workflowSpace)
            {
                this.Text = workflowSpace.Name;
                // The wstbc prefix keeps this value apart from the ws values WorkflowSpaceNode
                // builds from the same workspace id.
                this.Value = "wstbc" + workflowSpace.Id.ToString();
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                this.workflowSpace = workflowSpace;
            }

            #endregion Ctors

            #region Properties

            private WorkflowSpace WorkflowSpace
            {
                get { return workflowSpace; }
            }

            #endregion Properties

            #region Overrides
            /// <summary>
            /// Each row's namespace is matched, ignoring case, against the user namespaces of the
            /// entity data model service; rows with no match are skipped. For a match, the first
            /// non-reference query in that namespace's container whose data source table is the
            /// namespace's container supplies the node's text (its local name) and query path (its
            /// full name).
            /// </summary>
            protected override void LoadChildrenNodes()
            {
                var entityEntityDataModelService = Engine.GetService<IEntityDataModelService>();
                var entityModelWorkspace = Engine.GetService<IEntityModelWorkspace>();

                using (var dataReader = AdministrationServiceEx.GetTablesByWorkspace(User.UserId, this.WorkflowSpace.Id))
                {
                    while (dataReader.Read())
                    {
                        var space = dataReader.Get<string>("Namespace");

                        // Lower-casing both sides makes a row namespace of ABC match a namespace
                        // whose text is abc.
                        var ns = entityEntityDataModelService.GetUserNamespaces().FirstOrDefault(n => n.ToString().ToLower() == space.ToLower());
                        if (ns != null)
                        {
                            var container = entityModelWorkspace.GetContainer(ns);
                            var query = container.Queries.FirstOrDefault(q => !q.IsReference && q.DataSource.Table == ns.Container);
                            var fullname = query.Name.ToString();
                            var localname = query.Name.LocalName;
                            var value = dataReader.Get<Guid>("ItemId");

                            // The row's ItemId becomes the table id.
                            Nodes.Add(new LookupTableNode(localname, value, fullname));
                        }
                    }
                }
            }

            protected internal override Guid NodeType
            {
                get { return Cm.WorkspaceTableContainerNodeTypeId; }
            }

            /// <summary>
            /// WorkflowSpaceId is what CreateTreeNode uses to find the workspace again.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["WorkflowSpaceId"] = this.WorkflowSpace.Id.ToString();
                base.RenderContents(writer);
            }
            protected override TreeNode CreateTreeNode()
            {
                return new WorkspaceTableContainerNode();
            }
            #endregion Overrides
        }

        /// <summary>
        /// Top node for workflows. Drops are allowed on it so categories can be moved to the top
        /// level, but the node itself cannot be dragged.
        /// </summary>
        private class RootWorkspaceNode : TreeNode
        {
            public RootWorkspaceNode()
            {
                this.Text = RsText.Workflows;
                this.Value = "workspaces";
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                this.ImageUrl = AdministrationTree.imageUrl + "AD-06.png";
                this.AllowDrop = true;
                this.AllowDrag = false;
            }

            /// <summary>
            /// Shows either categories or a flat list of workspaces, depending on an app setting.
            /// </summary>
            protected override void LoadChildrenNodes()
            {
                var isCategoreiesDisplay = false;
                // A missing or unparsable setting counts as true. Example: false gives the flat
                // list, while yes fails to parse and gives categories.
                if (!bool.TryParse(ConfigUtil.GetAppSettingsValue("SelleZo.Sequence.Administration.Tree.DisplayCategoreies"), out isCategoreiesDisplay))
                {
                    isCategoreiesDisplay = true;
                }

                if (isCategoreiesDisplay)
                {
                    // Reads the top-level entries for the current user. Only rows with fldType 1,
                    // the categories, are added here.
                    using (var dataReader = AdministrationService.GetCategorySubTree(User.UserId, Guid.Empty, true))
                    {
                        while (dataReader.Read())
                        {
                            var name = dataReader.Get<string>("fldName");
                            var number = dataReader.Get<Guid>("fldNumber");
                            var type = dataReader.Get<int>("fldType");
                            if (type == 1)
                            {
                                this.Nodes.Add(new CategoryNode(name, number));
                            }
                        }
                    }

                    // The all-workflows entry follows the categories with Guid.Empty as its id.
                    // That id makes CategoryNode list every workspace, and makes
                    // PerformDragAndDrop add workspaces dragged out of it rather than move them.
                    var allWorkflowCategoriesnode = new CategoryNode(RsText.AllWorkFlows, Guid.Empty);
                    this.Nodes.Add(allWorkflowCategoriesnode);
                }
                else
                {
                    // Without categories, every workspace known to the definition service is
                    // listed by name with no category.
                    foreach (var workflowSpace in DefinitionService.WorkflowSpaces.OrderBy(ws => ws.Name))
                    {
                        this.Nodes.Add(new WorkflowSpaceNode(workflowSpace, Guid.Empty));
                    }
                }
            }

            protected internal override Guid NodeType
            {
                get { return Cm.RootWorkspaceNodeTypeId; }
            }

            /// <summary>
            /// The tooltip is fixed, and assignments (including the one made by the reflection copy
            /// in Clone) are ignored.
            /// </summary>
            public override string ToolTip
            {
                get { return RsText.TreeNodeWorkflows; }
                set { }
            }

            protected override TreeNode CreateTreeNode()
            {
                return new RootWorkspaceNode();
            }
        }

        /// <summary>
        /// One solution. Only the id is kept in view state; the Solution object is fetched on
        /// demand and cached in a field for the current request.
        /// </summary>
        private class SolutionNode : TreeNode
        {
            #region Solution Node

            private Solution solution;

            #endregion


            #region Ctors

            public SolutionNode()
            {
            }

            /// <summary>
            /// The value is s plus the id. Because the mode is ClientSide and LoadChildrenNodes is
            /// not overridden, OnPreRender finds nothing to load and just shows the node expanded.
            /// </summary>
            public SolutionNode(string name, Guid id)
            {
                this.Text = name;
                this.Value = "s" + id.ToString();
                this.ExpandMode = TreeNodeExpandMode.ClientSide;
                this.SolutionId = id;
            }

            public SolutionNode(Solution solution)
                : this(solution.Name, solution.Id)
            {
            }

            #endregion Ctors

            #region Properties

            private Solution Solution
            {
                get
                {
                    if (solution is null)
                    {
                        DefinitionService.TryGetSolution(this.SolutionId, out this.solution);
                    }
                    return this.solution;
                }
            }

            public Guid SolutionId
            {
                get => ViewState.Get<Guid>("SolutionId");
                private set => ViewState.Set<Guid>("SolutionId", value);
            }

            #endregion Properties

            #region Overrides

            protected internal override Guid NodeType
            {
                get { return Cm.SolutionNodeTypeId; }
            }

            /// <summary>
            /// SolutionId is rendered so CreateTreeNode can rebuild the node with the same id.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["SolutionId"] = this.SolutionId.ToString();
                base.RenderContents(writer);
            }
            #endregion

            protected override TreeNode CreateTreeNode()
            {
                return new SolutionNode();
            }
        }

        /// <summary>
        /// Container of all solutions. Its callback expansion means solutions are read only when it
        /// is expanded.
        /// </summary>
        private class SolutionsNode : TreeNode
        {
            #region Ctors

            public SolutionsNode()
            {
                this.Text = RsText.Solutions;
                this.Value = "solutions";
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                this.ImageUrl = AdministrationTree.imageUrl + "AD-16.png";
            }

            #endregion Ctors

            #region Overrides

            /// <summary>
            /// Lists solutions ordered by name.
            /// </summary>
            protected override void LoadChildrenNodes()
            {
                foreach (var solution in DefinitionService.Solutions.OrderBy(s => s.Name))
                {
                    this.Nodes.Add(new SolutionNode(solution));
                }
            }

            protected internal override Guid NodeType
            {
                get { return Cm.SolutionsNodeTypeId; }
            }

            /// <summary>
            /// A fixed tooltip with an ignored setter, as on the root node.
            /// </summary>
            public override string ToolTip
            {
                get { return RsText.TreeNodeSolutions; }
                set { }
            }

            protected override TreeNode CreateTreeNode()
            {
                return new SolutionsNode();
            }
            #endregion
        }


        /// <summary>
        /// A single lookup table with no children. Its id, name and query path are rendered as
        /// attributes.
        /// </summary>
        private class LookupTableNode : TreeNode
        {
            #region Ctors

            public LookupTableNode()
            {
            }

            /// <summary>
            /// Unlike the container node, ReadWrite menus here go to administrators only;
            /// developers get ReadOnly.
            /// </summary>
            public LookupTableNode(string name, Guid value, string queryPath)
            {
                this.TableId = value;
                this.QueryPath = queryPath;
                this.ExpandMode = TreeNodeExpandMode.ClientSide;
                this.Text = name;
                this.Value = "tbl" + this.TableId.ToString();
                this.MenuPermission = User.IsAdministrator ? MenuPermissions.ReadWrite : MenuPermissions.ReadOnly;
            }

            #endregion Ctors

            #region Properties

            /// <summary>
            /// TableId and QueryPath live in view state so RenderContents can still write them
            /// after a postback.
            /// </summary>
            private Guid TableId
            {
                get => ViewState.Get<Guid>("TableId");
                set => ViewState.Set<Guid>("TableId", value);
            }

            private string QueryPath
            {
                get => ViewState.Get<string>("QueryPath");
                set => ViewState.Set<string>("QueryPath", value);
            }

            #endregion Properties

            #region Overrides

            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);
            }

            protected internal override Guid NodeType
            {
                get { return Cm.LookupNodeTypeId; }
            }

            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["TableId"] = this.TableId.ToString();
                Attributes["TableName"] = this.Text;
                Attributes["QueryPath"] = this.QueryPath;
                base.RenderContents(writer);
            }

            /// <summary>
            /// Both values have private setters, so they are copied here rather than by the base
            /// reflection copy.
            /// </summary>
            public override TreeNode Clone()
            {
                var clone = (LookupTableNode)base.Clone();
                clone.TableId = this.TableId;
                clone.QueryPath = this.QueryPath;
                return clone;
            }

            protected override TreeNode CreateTreeNode()
            {
                return new LookupTableNode();
            }
            #endregion
        }

        /// <summary>
        /// One workspace, shown either under a category or in the all-workflows list. Its id and
        /// category are kept in view state, and the WorkflowSpace object is looked up lazily
        /// through the definition service.
        /// </summary>
        private class WorkflowSpaceNode : TreeNode
        {
            private WorkflowSpace workflowSpace;

            #region Ctors

            public WorkflowSpaceNode()
            {
                this.AllowDrop = false;
                this.AllowDrag = true;
            }

            /// <summary>
            /// Used when only the name and id are known, as in the all-workflows list, so the
            /// workspace does not have to be loaded.
            /// </summary>
            public WorkflowSpaceNode(string workflowSpaceName, Guid workflowSpaceId, Guid categoryId)
            {
                this.Text = workflowSpaceName;
                // The category is part of the value, so the same workspace under two categories
                // gets two different values. Example: space A under category C gives wsA-C.
                this.Value = "ws" + workflowSpaceId.ToString() + "-" + categoryId.ToString();
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;

                this.WorkflowSpaceId = workflowSpaceId;
                this.ImageUrl = $"{AdministrationTree.imageUrl}AD-06-1.png";
                this.CategoryId = categoryId;
                this.AllowDrop = false;
                this.AllowDrag = true;
            }

            public WorkflowSpaceNode(WorkflowSpace workflowSpace, Guid categoryId)
            {
                this.Text = workflowSpace.Name;
                this.Value = "ws" + workflowSpace.Id.ToString() + "-" + categoryId.ToString();
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;

                this.WorkflowSpaceId = workflowSpace.Id;
                this.ImageUrl = $"{AdministrationTree.imageUrl}AD-06-1.png";
                this.CategoryId = categoryId;
                this.AllowDrop = false;
                this.AllowDrag = true;
            }

            #endregion Ctors

            #region Properties

            /// <summary>
            /// Fetched on first use and cached in the field. The field is not in view state, so
            /// each request looks the workspace up again from WorkflowSpaceId.
            /// </summary>
            private WorkflowSpace WorkflowSpace
            {
                get
                {
                    if (this.workflowSpace is null)
                    {
                        DefinitionService.TryGetWorkflowSpace(this.WorkflowSpaceId, out this.workflowSpace);
                    }
                    return this.workflowSpace;
                }
            }

            public Guid WorkflowSpaceId
            {
                get => ViewState.Get<Guid>("WorkflowSpaceId");
                private set => ViewState.Set<Guid>("WorkflowSpaceId", value);
            }

            private Guid CategoryId
            {
                get => ViewState.Get<Guid>("CategoryId");
                set => ViewState.Set<Guid>("CategoryId", value);
            }

            #endregion Properties

            #region Overrides

            /// <summary>
            /// Each workflow receives this node's category, so its value and CategoryId attribute
            /// match the branch it appears in.
            /// </summary>
            protected override void LoadChildrenNodes()
            {
                foreach (var workflow in this.WorkflowSpace.Workflows.OrderBy(w => w.Name))
                {
                    this.Nodes.Add(new WorkflowNode(workflow, this.CategoryId));
                }
            }

            protected internal override Guid NodeType
            {
                get { return Cm.WorkspaceNodeTypeId; }
            }

            /// <summary>
            /// Writes the active workflow's id and the authorization mode as attributes.
            /// WorkflowSpaceId and CategoryId are also read back by CreateTreeNode.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["ActiveWorkflowId"] = this.WorkflowSpace.ActiveWorkflow.Id.ToString();
                Attributes["WorkflowSpaceId"] = this.WorkflowSpace.Id.ToString();
                Attributes["WorkflowSpaceAuthorizationMode"] = this.WorkflowSpace.Authorization.AuthorizationMode.ToString();
                Attributes["CategoryId"] = this.CategoryId.ToString();
                base.RenderContents(writer);
            }

            protected override TreeNode CreateTreeNode()
            {
                return new WorkflowSpaceNode();
            }

            /// <summary>
            /// Both ids have non-public setters, so they are copied explicitly.
            /// </summary>
            public override TreeNode Clone()
            {
                var clone = (WorkflowSpaceNode)base.Clone();
                clone.WorkflowSpaceId = this.WorkflowSpaceId;
                clone.CategoryId = this.CategoryId;
                return clone;
            }

            #endregion Overrides
        }

        /// <summary>
        /// One workflow. Unlike the other nodes, it keeps the workflow and category in plain fields
        /// rather than view state, so they are set only by the constructor or by Clone.
        /// </summary>
        private class WorkflowNode : TreeNode
        {
            #region Class Data

            private Workflow workflow;

            private Guid categoryId;
            #endregion Class Data

            #region Ctors

            internal WorkflowNode()
            {
            }

            public WorkflowNode(Workflow workflow, Guid categoryId)
            {
                // Active workflows are marked by appending (A) to the text. Example: an active
                // workflow named Approval reads Approval(A).
                this.Text = workflow.Name + (workflow.IsActive ? "(A)" : "");
                this.Value = "wf" + workflow.Id.ToString() + "-" + categoryId.ToString();
                this.ExpandMode = TreeNodeExpandMode.ClientSide;
                this.workflow = workflow;
                this.categoryId = categoryId;
                this.ImageUrl = $"{AdministrationTree.imageUrl}AD-04.png";
            }

            #endregion Ctors

            #region Properties

            private Workflow Workflow
            {
                get { return workflow; }
            }

            private Guid CategoryId
            {
                get { return categoryId; }
            }

            #endregion Properties

            #region Overrides

            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["WorkflowId"] = this.Workflow.Id.ToString();
                // The name is passed through JsUtil.StringToJsValueString before being rendered,
                // unlike the other attributes.
                Attributes["WorkflowName"] = JsUtil.StringToJsValueString(this.Workflow.Name);
                Attributes["WorkflowSpaceId"] = this.Workflow.Space.Id.ToString();
                Attributes["CategoryId"] = this.CategoryId.ToString();
                base.RenderContents(writer);
            }

            protected internal override Guid NodeType
            {
                get { return Cm.WorkflowNodeTypeId; }
            }

            /// <summary>
            /// Fields are not properties, so the reflection copy cannot see them; they are copied
            /// by hand.
            /// </summary>
            public override TreeNode Clone()
            {
                var clone = (WorkflowNode)base.Clone();
                clone.workflow = this.workflow;
                clone.categoryId = this.CategoryId;
                return clone;
            }

            protected override TreeNode CreateTreeNode()
            {
                return new WorkflowNode();
            }

            #endregion
        }

        /// <summary>
        /// Category of workspaces. Guid.Empty marks the all-workflows category, which lists every
        /// workspace returned for the user. Any other id lists that category's subcategories and
        /// workspaces.
        /// </summary>
        private class CategoryNode : TreeNode
        {
            #region Ctors

            public CategoryNode()
            {
                this.AllowDrop = true;
                this.AllowDrag = true;
            }

            public CategoryNode(string name, Guid id)
            {
                this.Text = name;
                this.Value = "cat" + id.ToString();
                this.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                this.CategoryId = id;
                // The all-workflows category keeps the drag and drop settings disabled by
                // TreeNode, so it can neither be moved nor receive drops in the tree.
                if (id != Guid.Empty)
                {
                    this.AllowDrop = true;
                    this.AllowDrag = true;
                }
            }

            #endregion Ctors

            #region Properties

            public Guid CategoryId
            {
                get => ViewState.Get<Guid>("CategoryId");
                private set => ViewState.Set<Guid>("CategoryId", value);
            }

            #endregion Properties

            #region Overrides

            protected override void LoadChildrenNodes()
            {
                // Each row from GetAllWorkflows becomes a workspace node built from its name and
                // id alone, with no category.
                if (this.CategoryId == Guid.Empty)
                {
                    using (var dataReader = AdministrationService.GetAllWorkflows(User.UserId))
                    {
                        while (dataReader.Read())
                        {
                            var workflowSpaceId = dataReader.Get<Guid>("WorkflowSpaceId");
                            var workflowSpaceName = dataReader.Get<string>("WorkflowSpaceName");
                            this.Nodes.Add(new WorkflowSpaceNode(workflowSpaceName, workflowSpaceId, Guid.Empty));
                        }
                    }
                }
                else
                {
                    // fldType 1 rows are subcategories and fldType 2 rows are workspaces; rows of
                    // any other type are ignored.
                    using (var dataReader = AdministrationService.GetCategorySubTree(User.UserId, this.CategoryId, true))
                    {
                        while (dataReader.Read())
                        {
                            string name = dataReader.Get<string>("fldName");
                            Guid number = dataReader.Get<Guid>("fldNumber");
                            int tableTypeId = dataReader.Get<int>("fldType");

                            if (tableTypeId == 1)
                            {
                                // then it is a category
                                var categoryNode = new CategoryNode(name, number);
                                this.Nodes.Add(categoryNode);
                            }
                            else if (tableTypeId == 2)
                            {
                                // then it is a workflow space
                                WorkflowSpace workflowSpace;
                                // Workspaces the definition service cannot resolve are skipped.
                                // Resolved ones get this category, so a later drag knows which
                                // category owns them.
                                if (DefinitionService.TryGetWorkflowSpace(number, out workflowSpace))
                                {
                                    this.Nodes.Add(new WorkflowSpaceNode(workflowSpace, CategoryId));
                                }
                            }
                        }
                    }
                }
            }

            protected internal override Guid NodeType
            {
                get { return Cm.CategoryNodeTypeId; }
            }

            /// <summary>
            /// CreateTreeNode reads CategoryId and Name back. CategoryId also lets the drop handler
            /// choose between adding and moving.
            /// </summary>
            protected override void RenderContents(HtmlTextWriter writer)
            {
                Attributes["CategoryId"] = this.CategoryId.ToString();
                Attributes["Name"] = this.Text;
                base.RenderContents(writer);
            }

            /// <summary>
            /// CategoryId has a private setter, so it is copied here.
            /// </summary>
            public override TreeNode Clone()
            {
                var clone = (CategoryNode)base.Clone();
                clone.CategoryId = this.CategoryId;
                return clone;
            }

            protected override TreeNode CreateTreeNode()
            {
                return new CategoryNode();
            }

            #endregion
        }

        #endregion Nested Inner Classes
    }
}
