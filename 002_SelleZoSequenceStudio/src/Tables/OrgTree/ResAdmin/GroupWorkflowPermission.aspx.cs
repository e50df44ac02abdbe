/*
 * Shows a group's workflow permissions in a grid and lets the user remove them, or open
 * EditGroupPermissions to add or edit one. Each Permission is wrapped in a
 * WorkflowGroupPermission, which turns access and cascade values into English labels and looks up
 * the workflow name once. The grid asks for rows through GroupPermissionsGridNeedDataSource, which
 * reloads the group's permissions sorted by workflow name. The bound, created and pre-render
 * handlers fill links, tooltips and localized headers. The Delete command removes a permission by
 * its Guid data key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    public class GroupWorkflowPermission : ObsGroupSecuredPage
    {
        #region Subtypes
        /// <summary>
        /// Exposes the values the grid shows for one permission; PermissionId is also read back as
        /// a data key when a row is deleted.
        /// </summary>
        private class WorkflowGroupPermission
        {
            #region Initialization
            internal WorkflowGroupPermission(Permission permission, IWorkflowDefinitionService definitionService)
            {
                this.permission = permission;
                this.definitionService = definitionService;
            }

            /// <summary>
            /// Labels for the four access values; Resubmit is shown as "Read and Write". A value
            /// missing from the map makes Access throw KeyNotFoundException.
            /// </summary>
            private static IDictionary<ActivityPermissionAccess, string> InitializeAccessMap()
            {
                var map = new Dictionary<ActivityPermissionAccess, string>();
                map.Add(ActivityPermissionAccess.None, "No Access");
                map.Add(ActivityPermissionAccess.Read, "Read");
                map.Add(ActivityPermissionAccess.Resubmit, "Read and Write");
                map.Add(ActivityPermissionAccess.FullControl, "Full Control");
                return map;
            }

            /// <summary>
            /// Labels for the four cascade types, read through Cascade the same way.
            /// </summary>
            private static IDictionary<CascadeType, string> InitializeCascadeMap()
            {
                var map = new Dictionary<CascadeType, string>();
                map.Add(CascadeType.None, "No Cascade");
                map.Add(CascadeType.Lower, "Lower Groups");
                map.Add(CascadeType.Upper, "Upper Groups");
                map.Add(CascadeType.UpperAndLower, "Upper and Lower Groups");
                return map;
            }
            #endregion

            #region Public Properties
            public Guid WorkflowId { get { return permission.WorkflowElementId; } }

            public Guid PermissionId { get { return permission.Id; } }

            public string WorkflowName
            {
                get
                {
                    // The name is fetched from the definition service on first use and then
                    // cached; an empty name is fetched again on each read.
                    if (String.IsNullOrEmpty(workflowName) == true)
                    {
                        workflowName = definitionService.GetWorkflow(WorkflowId).Name;
                    }
                    return workflowName;
                }
            }

            public string Access { get { return accessMap[permission.PermissionAccess]; } }

            public bool Public { get { return permission.PublicMode; } }

            public string Cascade { get { return cascadeMap[permission.CascadeType]; } }

            public Permission Permission { get { return permission; } }
            #endregion

            /// <summary>
            /// Built once per application domain when the type is first used, and shared by every
            /// row.
            /// </summary>
            private static readonly IDictionary<ActivityPermissionAccess, string> accessMap = InitializeAccessMap();
            private static readonly IDictionary<CascadeType, string> cascadeMap = InitializeCascadeMap();

            private IWorkflowDefinitionService definitionService;

            private string workflowName;

            private Permission permission;
        }
        #endregion

        #region Protected Methods
        private IEnumerable<WorkflowGroupPermission> GetPermissions()
        {
            // Sorting by WorkflowName fetches each workflow's name while the sequence is
            // enumerated. The query is deferred, so it runs when the grid binds, and each binding
            // reads the permissions again.
            return AuthorizationService.GetGroupPermissions(GroupId).Select(p => new WorkflowGroupPermission(p, DefinitionService)).OrderBy(d => d.WorkflowName);
        }

        #region Properties

        private int GroupId
        {
            get
            {
                // Parsed from the request on each access; the same value feeds the edit links, the
                // add link and the close button.
                return GetGroupId(Request["GroupId"]);
            }
        }
        #endregion

        protected override void OnPreInit(EventArgs e)
        {
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (IsPostBack == false)
            {
                CloseButton.Text = Resources.RsButtons.Close;
                ((ObsMaster)Master).PageTitle = String.Format(Resources.RsFieldLabels.WorkflowPermissionsPageTitle, AntiXss.HtmlEncode(Group.DisplayName));
                // Close returns to the group's employee list, one folder up.
                CloseButton.NavigateUrl = String.Format("../EmployeesInGroup.aspx?GroupId={0}", GroupId);
            }
        }

        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = string.Format("You don't have sufficient permissions to view workflow permissions for the '{0}' department.", group.DisplayName);
        }
        #endregion

        #region Members
        protected RadGrid GroupPermissionsGrid;
        protected RadButton CloseButton;

        private SelleZo.Sequence.Obs.Group Group { get { return group; } }
        #endregion

        #region Event Handlers
        protected void GroupPermissionsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            GroupPermissionsGrid.DataSource = GetPermissions();
        }
        protected void GroupPermissionsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows get an edit link; the null check on data skips rows bound without a
            // WorkflowGroupPermission.
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                WorkflowGroupPermission data = item.DataItem as WorkflowGroupPermission;

                if (data != null)
                {
                    RadButton editButton = item.FindControl<RadButton>("EditPermissionsButton");
                    // The edit page needs both ids: permissionId puts it in edit mode, and GroupId
                    // lets it check that the permission belongs to this group.
                    editButton.NavigateUrl = String.Format("EditGroupPermissions.aspx?permissionId={0}&GroupId={1}", data.PermissionId, GroupId);
                    editButton.ToolTip = Resources.RsButtons.Edit;
                }
                ((item["RemoveColumn"].Controls[0]) as ImageButton).ToolTip = Resources.RsFieldLabels.Remove;

                // For right-to-left users only the workflow name cell gets the rtl class.
                if (CurrentUser.CurrentUserInfo.Ltr == false)
                {
                    item["WorkflowNameColumn"].CssClass = "rtl";
                }
            }
            else if (e.Item.ItemType == GridItemType.Pager)
            {
                GridPagerItem pager = (GridPagerItem)e.Item;
                Label changePageSizeLabel = (Label)pager.FindControl("ChangePageSizeLabel");
                changePageSizeLabel.Visible = false;
                RadComboBox pageSizeComboBox = (RadComboBox)pager.FindControl("PageSizeComboBox");
                pageSizeComboBox.Visible = false;
            }
        }
        protected void GroupPermissionsGridItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                if (dataItem != null)
                {
                    // The key value is read back as a string and parsed into a Guid. PermissionId
                    // has to be one of the grid's data key names for this lookup to find it.
                    Guid permissionId = new Guid(dataItem.GetDataKeyValue("PermissionId").ToString());
                    WorkflowElementHelper.AuthorizationService2.DeleteWorkflowPermission(permissionId);
                }
            }
        }
        protected void GroupPermissionsGridItemCreated(object sender, GridItemEventArgs e)
        {
            // Only the command item carries the add link. It opens the edit page with just
            // GroupId, which puts that page in add mode.
            GridCommandItem item = e.Item as GridCommandItem;
            if (item != null)
            {
                HyperLink link = item.FindControl<HyperLink>("AddPermissionHyperLink");
                link.Text = Resources.RsFieldLabels.AddPermission;
                link.NavigateUrl = String.Format("EditGroupPermissions.aspx?GroupId={0}", GroupId);
            }
        }
        protected void GroupPermissionsGridPreRender(object sender, EventArgs e)
        {
            // Takes the first header item and sets the localized column texts at pre-render on
            // every request.
            GridHeaderItem header = GroupPermissionsGrid.MasterTableView.GetItems(GridItemType.Header)[0] as GridHeaderItem;
            header["EditColumn"].Text = Resources.RsText.Edit;
            header["WorkflowNameColumn"].Text = Resources.RsFieldLabels.WorkflowName;
            header["AccessColumn"].Text = Resources.RsFieldLabels.PermissionAccess;
            header["PublicColumn"].Text = Resources.RsFieldLabels.Public;
            header["CascadeColumn"].Text = Resources.RsFieldLabels.Cascade;
            header["RemoveColumn"].Text = Resources.RsFieldLabels.Remove;
        }
        #endregion
    }
}
