/*
 * Shows the workflow permissions granted to one organization group in a grid, with links to add or
 * edit a permission and a command to delete one. OnPreInit loads the group from the GroupId query
 * value into the inherited group field, which OnPreRender and GetPermissionViolationMessage later
 * read for the page title and the error text. The grid pulls its rows through GetPermissions,
 * which wraps each permission from the authorization service in a WorkflowGroupPermission and
 * sorts by workflow name. The grid's item events then fill in links, tooltips, header texts and
 * right-to-left styling from resource strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class GroupWorkflowPermission : ObsGroupSecuredPage
    {
        protected RadGrid GroupPermissionsGrid;
        protected RadButton CloseButton;

        #region data members

        /// <summary>
        /// Re-parses the GroupId query value on every read instead of using the loaded group, so
        /// every URL built from it carries whatever id the request supplied.
        /// </summary>
        private int GroupId
        {
            get
            {
                return GetGroupId(Request["GroupId"]);
            }
        }
        /// <summary>
        /// Returns the field loaded in OnPreInit, so it is only meaningful after PreInit has run.
        /// </summary>
        private Sequence.Obs.Group Group
        {
            get { return group; }
        }

        #endregion

        #region event handling

        /// <summary>
        /// The group is fetched before base.OnPreInit runs, so the field is already filled when the
        /// inherited page does its own PreInit work.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            var groupId = GetGroupId(Request["GroupId"]);
            this.group = this.ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Button text, page title and Close link are assigned only on the initial request, not
            // on postbacks.
            if (!IsPostBack)
            {
                CloseButton.Text = RsButtons.Close;
                var master = (ObsMaster)Master;
                var format = RsFieldLabels.WorkflowPermissionsPageTitle;
                master.PageTitle = string.Format(format, Group.DisplayName);
                // The Close link goes up one folder to the employee list of the same group.
                CloseButton.NavigateUrl = string.Format("../EmployeesInGroup.aspx?GroupId={0}", GroupId);
            }
        }

        protected override string GetPermissionViolationMessage()
        {
            var fmt = "You don't have sufficient permissions to view workflow permissions for the '{0}' department.";
            return string.Format(fmt, this.group.DisplayName);
        }

        /// <summary>
        /// The grid raises this whenever it needs rows, and assigning DataSource is all it expects;
        /// GetPermissions runs a fresh query each time.
        /// </summary>
        protected void GroupPermissionsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            this.GroupPermissionsGrid.DataSource = this.GetPermissions();
        }

        /// <summary>
        /// Data rows get an edit link carrying both the permission id and the group id, a remove
        /// tooltip and, for right-to-left users, the rtl class on the name cell. The pager row
        /// instead has its page-size label and combo hidden.
        /// </summary>
        protected void GroupPermissionsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            var gridDataItem = e.Item as GridDataItem;
            if (gridDataItem != null)
            {
                // DataItem is only set while the row is being data-bound; in any other case the
                // cast gives null and the edit link is left untouched.
                var item = gridDataItem.DataItem as WorkflowGroupPermission;
                if (item != null)
                {
                    var radButton = gridDataItem.FindControl<RadButton>("EditPermissionsButton");
                    radButton.NavigateUrl = string.Format("EditGroupPermissions.aspx?permissionId={0}&GroupId={1}", item.PermissionId, this.GroupId);
                    radButton.ToolTip = RsButtons.Edit;
                }

                // Requires the RemoveColumn cell's first control to be an ImageButton, because the
                // tooltip is set on the cast result without a null check.
                var imageButton = gridDataItem["RemoveColumn"].Controls[0] as ImageButton;
                imageButton.ToolTip = RsFieldLabels.Remove;

                if (!CurrentUser.CurrentUserInfo.Ltr)
                {
                    gridDataItem["WorkflowNameColumn"].CssClass = "rtl";
                }
            }
            else if (e.Item.ItemType == GridItemType.Pager)
            {
                var displayingPageSizeLabel = e.Item as GridPagerItem;
                var label = (Label)displayingPageSizeLabel.FindControl("ChangePageSizeLabel");
                var combo = (RadComboBox)displayingPageSizeLabel.FindControl("PageSizeComboBox");
                label.Visible = false;
                combo.Visible = false;
            }
        }

        /// <summary>
        /// Delete uses the row's PermissionId data key. The key is turned into a string and parsed
        /// as a Guid, so the key must hold a Guid in a parseable form.
        /// </summary>
        protected void GroupPermissionsGridItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                var gridDataItem = e.Item as GridDataItem;
                if (gridDataItem != null)
                {
                    var id = new Guid(gridDataItem.GetDataKeyValue("PermissionId").ToString());
                    WorkflowElementHelper.AuthorizationService2.DeleteWorkflowPermission(id);
                }
            }
        }

        /// <summary>
        /// The Add link targets the same edit page as the row links but passes no permissionId,
        /// only the GroupId.
        /// </summary>
        protected void GroupPermissionsGridItemCreated(object sender, GridItemEventArgs e)
        {
            var commandItem = e.Item as GridCommandItem;
            if (commandItem != null)
            {
                var wxpToActiveDirGroupHyperLink = commandItem.FindControl<HyperLink>("AddPermissionHyperLink");
                wxpToActiveDirGroupHyperLink.Text = RsFieldLabels.AddPermission;
                wxpToActiveDirGroupHyperLink.NavigateUrl = string.Format("EditGroupPermissions.aspx?GroupId={0}", GroupId);
            }
        }

        /// <summary>
        /// Header texts are replaced from resources on each grid PreRender; the code takes the
        /// first header item, so the grid must render a header.
        /// </summary>
        protected void GroupPermissionsGridPreRender(object sender, EventArgs e)
        {
            var headerItem = this.GroupPermissionsGrid.MasterTableView.GetItems(GridItemType.Header)[0] as GridHeaderItem;
            headerItem["EditColumn"].Text = RsText.Edit;
            headerItem["WorkflowNameColumn"].Text = RsFieldLabels.WorkflowName;
            headerItem["AccessColumn"].Text = RsFieldLabels.PermissionAccess;
            headerItem["PublicColumn"].Text = RsFieldLabels.Public;
            headerItem["CascadeColumn"].Text = RsFieldLabels.Cascade;
            headerItem["RemoveColumn"].Text = RsFieldLabels.Remove;
        }

        #endregion

        #region private members

        /// <summary>
        /// The query is deferred, and sorting reads WorkflowName on each wrapper, which makes one
        /// workflow lookup per permission. For example, three permissions cause three GetWorkflow
        /// calls during the sort, and later reads of the same rows use the cached name.
        /// </summary>
        private IEnumerable<WorkflowGroupPermission> GetPermissions()
        {
            return this.AuthorizationService.GetGroupPermissions(this.GroupId)
                .Select(p => new WorkflowGroupPermission(p, this.DefinitionService)).OrderBy(d => d.WorkflowName);
        }

        #endregion

        #region private  types

        /// <summary>
        /// Row model for the grid. It exposes the permission's ids, flags and display texts, and
        /// fetches the workflow name lazily from the definition service.
        /// </summary>
        private class WorkflowGroupPermission
        {
            #region private members

            private IWorkflowDefinitionService definitionService;
            private string workflowName;
            private Permission permission;

            /// <summary>
            /// The maps are static and shared by every row. A permission whose access or cascade
            /// value has no entry makes Access or Cascade throw KeyNotFoundException.
            /// </summary>
            private static readonly IDictionary<ActivityPermissionAccess, string> accessMap = InitializeAccessMap();
            private static readonly IDictionary<CascadeType, string> cascadeMap = InitializeCascadeMap();

            #endregion

            #region internal operations

            internal WorkflowGroupPermission(Permission permission, IWorkflowDefinitionService definitionService)
            {
                this.permission = permission;
                this.definitionService = definitionService;
            }

            #endregion

            public Guid WorkflowId
            {
                get { return this.permission.WorkflowElementId; }
            }

            public Guid PermissionId
            {
                get { return this.permission.Id; }
            }

            /// <summary>
            /// The cache test is IsNullOrEmpty, so a workflow whose name comes back empty is looked
            /// up again on every read.
            /// </summary>
            public string WorkflowName
            {
                get
                {
                    if (string.IsNullOrEmpty(this.workflowName))
                    {
                        this.workflowName = this.definitionService.GetWorkflow(this.WorkflowId).Name;
                    }
                    return this.workflowName;
                }
            }

            public string Access
            {
                get { return accessMap[this.permission.PermissionAccess]; }
            }

            public bool Public
            {
                get { return this.permission.PublicMode; }
            }

            public string Cascade
            {
                get { return cascadeMap[this.permission.CascadeType]; }
            }

            public Permission Permission
            {
                get
                {
                    return this.permission;
                }
            }

            #region private helpers

            private static IDictionary<ActivityPermissionAccess, string> InitializeAccessMap()
            {
                return new Dictionary<ActivityPermissionAccess, string>()
                {
                    { ActivityPermissionAccess.None, "No Access" },
                    { ActivityPermissionAccess.Read, "Read" },
                    { ActivityPermissionAccess.Resubmit, "Read and Write" },
                    { ActivityPermissionAccess.FullControl, "Full Control" }
                };
            }

            private static IDictionary<CascadeType, string> InitializeCascadeMap()
            {
                return new Dictionary<CascadeType, string>()
                {
                    { CascadeType.None, "No Cascade" },
                    { CascadeType.Lower, "Lower Groups" },
                    { CascadeType.Upper, "Upper Groups" },
                    { CascadeType.UpperAndLower, "Upper and Lower Groups" }
                };
            }

            #endregion
        }

        #endregion


    }
}
