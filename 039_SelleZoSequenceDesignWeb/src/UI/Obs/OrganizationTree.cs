/*
 * A server-side tree of organization groups, filled from the OBS service for the current user. On
 * the first request it can build context menus from the shared menu builder, and it adds a single
 * root node. Child groups are loaded only when a node is expanded through a server callback.
 * Dragging one group onto another moves it through the service and places the node in the tree.
 * The "Delete" context item removes a group. Results and failures reach the browser as script
 * alerts, and each render also publishes the tree's client ID, the application root and the delete
 * prompt as script variables.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	public sealed class OrganizationTree : Rad.Web.UI.RadTreeView
	{
		private const String imageUrl = "~/Administration/Resources/OrganizationTree/Images/";

		private IObsService ObsService
		{
			get { return this.Engine.GetService<IObsService>(); }
		}

		private IWorkflowEngine Engine
		{
			get
			{
				// The engine comes from the hosting AdministrationPage when there is one, and from
				// the HTTP module otherwise; ObsService and User both depend on this choice.
				return (this.Page is AdministrationPage) ? ((AdministrationPage)this.Page).Engine : WorkflowEngineHttpModule.Engine;
			}
		}

		[System.ComponentModel.Browsable(true)]
		public bool EnableContextMenu
		{
			get
			{
				// On first read the default false is written to ViewState, so later reads and
				// postbacks see a stored value.
				if (this.ViewState["EnableContextMenu"] == null)
				{
					this.ViewState["EnableContextMenu"] = false;
				}
				return (bool)this.ViewState["EnableContextMenu"];
			}
			set
			{
				this.ViewState["EnableContextMenu"] = value;
			}
		}

		private AuthenticatedUser User
		{
			get
			{
				return this.Engine.GetCurrentUser();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.Skin = "AdministrationTree";
			this.EnableNodeTextHtmlEncoding = true;
			// The handlers are attached on every load, postbacks included, because event wiring is
			// not kept between requests.
			this.NodeExpand += OrganizationTree_NodeExpand;
			this.NodeDrop += OrganizationTree_NodeDrop;
			this.ContextMenuItemClick += OrganizationTree_ContextMenuItemClick;
			this.EnableEmbeddedSkins = false;

			// Menus and the root node are built only on the first request and not on postbacks.
			if (!this.Page.IsPostBack)
			{
				if(this.EnableContextMenu)
				{
					OrganizationTreeContextMenuBuilder contextMenuBuilder = new OrganizationTreeContextMenuBuilder(this.Engine);
					ContextMenuBuilder<RadTreeViewContextMenu>.Construct(contextMenuBuilder);
					this.ContextMenus.AddRange(contextMenuBuilder.GetContextMenus().Cast<RadTreeViewContextMenu>());
				}

				this.LoadRootOrganization();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The delete prompt is JavaScript-encoded before it is embedded in the quoted script
			// string.
			ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "register", String.Format("var OrganizationTreeViewId =\"{0}\";\nvar applicationPath=\"{1}\";\nvar approveDelete = \"{2}\";\n", this.ClientID, this.ResolveUrl("~"), AntiXss.JavaScriptEncode(RsAlerts.ApproveDelete, false)), true);
		}

		private void OrganizationTree_NodeExpand(object sender, RadTreeNodeEventArgs e)
		{
			this.LoadNode(e.Node);
		}

		private void OrganizationTree_NodeDrop(object sender, RadTreeNodeDragDropEventArgs e)
		{
			try
			{
				RadTreeNode sourceNode = e.SourceDragNode;
				RadTreeNode destNode = e.DestDragNode;

				Int32 sourceGroupId = 0;
				Int32 destinationGroupId = 0;
				// Both node values must parse as integer group IDs; if either fails, no move is
				// attempted and the failure alert is shown.
				if (Int32.TryParse(sourceNode.Value, out sourceGroupId) && Int32.TryParse(destNode.Value, out destinationGroupId))
				{
					bool moveResult = ObsService.MoveGroup(sourceGroupId, destinationGroupId);

					if (moveResult)
					{
						// The node is detached from its old parent before it is placed under the
						// destination.
						sourceNode.ParentNode.Nodes.Remove(sourceNode);

						// A destination that was never expanded gets its children reloaded from
						// the service, and that list now includes the moved group. It is then
						// switched to client-side expansion so it is not fetched again, and the
						// source is looked up anew so the selection lands on the fresh node.
						if (!destNode.Expanded && destNode.ExpandMode != TreeNodeExpandMode.ClientSide)
						{
							this.LoadNode(destNode);
							destNode.ExpandMode = TreeNodeExpandMode.ClientSide;
							sourceNode = destNode.Nodes.FindNodeByValue(sourceNode.Value);
						}
						else
						{
							// Otherwise the node goes in alphabetically, before the first child
							// whose text sorts after it. With children "Alpha" and "Delta" and
							// source "Beta", the position is 1; if no child sorts after it, it is
							// appended.
							Int32 position = destNode.Nodes.Count;
							foreach (RadTreeNode node in destNode.Nodes)
							{
								if (node.Text.CompareTo(sourceNode.Text) > 0)
								{
									position = node.Index;
									break;
								}
							}
							destNode.Nodes.Insert(position, sourceNode);
						}

						destNode.Expanded = true;
						sourceNode.Selected = true;

						// alert client alert that group was moved
						ShowMessage(String.Format(RsAlerts.GroupWasMoved, sourceNode.Text, destNode.Text));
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
			catch (Exception ex)
			{
				// The exception message is tried as a resource key, falling back to the generic
				// move-failure text.
				string errorMessage = RsAlerts.ResourceManager.GetString(ex.Message) ?? // the error message is a string given by the API.
					RsAlerts.ResourceManager.GetString("FailedMoveGroupToGroup");

				ShowMessage(errorMessage);
			}
		}

		private void OrganizationTree_ContextMenuItemClick(object sender, RadTreeViewContextMenuEventArgs e)
		{
			// Only the "Delete" item value is handled; clicks on other items do nothing here.
			if (e.MenuItem.Value == "Delete")
			{
				Int32 groupId = 0;
				Int32.TryParse(e.Node.Value, out groupId);
				this.ObsService.DeleteGroup(groupId, false);
				e.Node.Remove();
			}
		}

		private void LoadRootOrganization()
		{
			// The "TOP" key asks for the top of the hierarchy, and only the first returned group
			// becomes the root.
			var obsGroups = this.ObsService.GetObsSubTree(this.User.UserId, "TOP", false);
			var obsGroup = obsGroups.FirstOrDefault();

			if (obsGroup != null)
			{
				RadTreeNode topNode = new RadTreeNode(obsGroup.DisplayName, obsGroup.GroupId.ToString());
				topNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
				topNode.ImageUrl = imageUrl + "organizationTree.png";
				topNode.DataItem = obsGroup;
				topNode.EnableContextMenu = this.EnableContextMenu;

				if (this.EnableContextMenu)
				{
					// Access is granted to administrators or to managers of a group in this
					// hierarchy; the result picks the menu and sets the client "allowed" flag.
					Boolean hasAccess = IsAccessAllowed(obsGroup.GroupId);

					if (hasAccess)
					{
						topNode.ContextMenuID = "RootNodeContextMenu";
					}

					// Lowercased to "true" or "false" for client script.
					topNode.Attributes["allowed"] = hasAccess.ToString().ToLower();
					topNode.EnableContextMenu = EnableContextMenu & hasAccess;
				}
				topNode.AllowDrag = false;

				this.Nodes.Add(topNode);
			}
		}

		private void LoadNode(RadTreeNode node)
		{
			// The key is "a" followed by the node value.
			var obsGroups = this.ObsService.GetObsSubTree(this.User.UserId, "a" + node.Value, false);

			foreach (var obsGroup in obsGroups)
			{
				RadTreeNode childNode = new RadTreeNode(obsGroup.DisplayName, obsGroup.GroupId.ToString());
				childNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
				childNode.ImageUrl = imageUrl + "organizationTree.png";
				childNode.DataItem = obsGroup;

				childNode.EnableContextMenu = this.EnableContextMenu;

				// Child nodes are always marked allowed, with no per-node access check.
				childNode.Attributes["allowed"] = bool.TrueString.ToLower();

				if (this.EnableContextMenu)
				{
					childNode.ContextMenuID = "NodeContextMenu";
				}
				node.Nodes.Add(childNode);
			}
		}

		private void ShowMessage(string message)
		{
			// Because the key is fixed, a second call in the same request registers no further
			// alert.
			ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", String.Format("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(message, false)), true);
		}

		private bool IsAccessAllowed(int groupId)
		{
			IObsInternalService obsService = this.Engine.GetService<IObsInternalService>();
			// Administrators short-circuit, so the hierarchy lookup runs only for
			// non-administrators.
			return User.IsAdministrator || obsService.IsGroupManagerOfGroupInObsHierarchy(User.UserId, groupId);
		}
	}
}
