/*
 * Shows a paged grid of the group's members who have a role, builds client-side edit and add
 * actions, and clears a member's role on delete. The group comes from the Key query value and is
 * loaded in OnPreInit; CreateChildControls wires the grid events. Page number and a last-row flag
 * live in ViewState, so they carry between postbacks. On a postback the delete and page events run
 * before OnPreRender, which then queries the members view for the current page and binds it. The
 * delete re-adds the user to the group with role id 0.
 */
#region Using Directives

using System;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Users;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Views;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

#endregion

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
	public class AssignRoles : ObsGroupSecuredPage
	{
        protected HtmlGenericControl body;
		protected HtmlForm Form1;
        protected HtmlTableCell headerTable;
        protected DataGrid groupRoles;
        protected Button addRole;

		#region Properties
        /// <summary>
        /// The group id is derived from the Key query value on every access; it is not cached.
        /// </summary>
        protected int GroupId { get { return GetGroupId(GroupKey); } }
        protected string GroupKey { get { return Request.QueryString["Key"]; } }

        /// <summary>
        /// Uses the group field that OnPreInit normally fills, and queries ObsService only when
        /// that field is still null.
        /// </summary>
        protected Group Group
        {
            get
            {
                if (group == null)
                {
                    group = ObsService.GetGroupById(GroupId);
                }
                return group;
            }
        }

        /// <summary>
        /// One-based page number kept in ViewState, defaulting to 1; the grid's CurrentPageIndex is
        /// zero-based, so PageIndex 3 sets CurrentPageIndex 2. A stored value that fails to parse
        /// reads as 0.
        /// </summary>
        protected int PageIndex
        {
            get
            {
                if (ViewState["PageIndex"] == null)
                {
                    ViewState["PageIndex"] = 1;
                }
                int result;
                int.TryParse(ViewState["PageIndex"].ToString(), out result);
                return result;
            }
            set
            {
                ViewState["PageIndex"] = value;
                if (groupRoles != null)
                {
                    groupRoles.CurrentPageIndex = value - 1;
                }
            }
        }

        /// <summary>
        /// ViewState flag set while rendering a page that holds only the last row; the delete
        /// handler reads it on the next postback to know the page will be empty.
        /// </summary>
        private bool IsLastRow
        {
            get
            {
                if (ViewState["LastRow"] == null)
                {
                    return false;
                }
                bool result;
                bool.TryParse(ViewState["LastRow"].ToString(), out result);
                return result;
            }
            set
            {
                ViewState["LastRow"] = value;
            }
        }
		#endregion


        #region Event Handlers

        /// <summary>
        /// The grid handlers are attached here, after the base creates the child controls, so they
        /// are in place before postback events are raised.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handles the events
            groupRoles.ItemDataBound += OnGroupRolesItemDataBound;
            groupRoles.PageIndexChanged += OnGroupRolesPageIndexChanged;

        }


        protected void OnGroupRolesPageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            // NewPageIndex is zero-based, so clicking the first pager link (0) stores PageIndex 1;
            // the new page is loaded later in OnPreRender.
            PageIndex = e.NewPageIndex + 1;
        }

        // header and image button for each row
        protected void OnGroupRolesItemDataBound(object sender, DataGridItemEventArgs e)
        {

            // Add image to header
            if (e.Item.ItemType == ListItemType.Header)
            {
                // Header cells 1 to 4 get localized captions; cell 1 gets a 16x16 icon followed by
                // a label, and cell 0 is left as is.
                Image img = new Image();
                img.ImageUrl = "~/images/treeImg/imgOrg/5.gif";
                img.Width = Unit.Pixel(16);
                img.Height = Unit.Pixel(16);
                img.Style.Add("vertical-align", "middle");
                e.Item.Cells[1].Controls.Add(img);

                Label userTitle = new Label();
                userTitle.Text = " " + RsFieldLabels.Employee;
                e.Item.Cells[1].Controls.Add(userTitle);

                e.Item.Cells[2].Text = RsFieldLabels.EmployeeRole;
                e.Item.Cells[3].Text = RsButtons.Update;
                e.Item.Cells[4].Text = RsButtons.RemoveRole;
            }

            else if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // Rows whose data item is not an ObjectDataRecord are left unchanged.
                ObjectDataRecord employee = e.Item.DataItem as ObjectDataRecord;
                if (employee != null)
                {
                    // Display name and role are HTML-encoded because they go into cell Text, which
                    // renders as raw markup.
                    e.Item.Cells[1].Text = Server.HtmlEncode(employee["DisplayName"].ToString());
                    e.Item.Cells[2].Text = Server.HtmlEncode(employee["RoleInGroup"].ToString());
                    HtmlImage imgEdit = e.Item.FindControl("update") as HtmlImage;
                    // Each value is encoded for its context: the key for a JavaScript string, the
                    // group name for a URL. The trailing return false keeps the image click from
                    // posting back.
                    imgEdit.Attributes.Add("onclick", string.Format("Update_onclick('{0}','{1}','{2}','{3}'); return false;",
                        employee["Id"].ToString(), HttpUtility.JavaScriptStringEncode(GroupKey), Server.UrlEncode(Group.DisplayName), GroupId));
                }
            }
        }

        protected void OnDeleteButtonClick(object sender, ImageClickEventArgs e)
        {
            ImageButton deleteImg = (ImageButton)sender;
            // The button's naming container is the grid row, whose first cell holds the user id as
            // text.
            DataGridItem item = deleteImg.NamingContainer as DataGridItem;
            String strSearchValue = item.Cells[0].Text;
            int userId;

            // A non-numeric cell leaves userId at 0, which is still passed to DeleteRole.
            int.TryParse(strSearchValue, out userId);

            DeleteRole(userId);
        }

		#endregion

        protected override void OnPreInit(EventArgs e)
        {
            // Loads the group before the base PreInit runs.
            group = ObsService.GetGroupById(GroupId);
            base.OnPreInit(e);
        }

		protected override void OnPreRender(EventArgs e)
		{
            base.OnPreRender(e);

            IMembersOfGroupViewService service = GetService<IMembersOfGroupViewService>();

            // The view is asked for one grid page of members with an assigned role, sorted by
            // display name; PageNum uses the same one-based PageIndex.
            MembersOfGroupViewSettings settings = service.CreateViewSettings() as MembersOfGroupViewSettings;
            settings.PageSize = groupRoles.PageSize;
            settings.PageNum = PageIndex;
            settings.GroupId = GroupId;
            settings.SortField = "DisplayName";
            settings.MembersAssignedRole = true;

            using (ObjectDataReader dr = service.GetView(settings))
            {
                // The reader is copied into a list inside the using block, so the grid binds to
                // records that outlive the reader.
                System.Collections.IEnumerator enumerator = dr.GetEnumerator();

                List<ObjectDataRecord> items = new List<ObjectDataRecord>();

                while (enumerator.MoveNext())
                {
                    items.Add((ObjectDataRecord)enumerator.Current);
                }

                // TotalRows is read after the reader has been enumerated and sets the grid's total
                // so the pager can show every page.
                groupRoles.VirtualItemCount = settings.TotalRows;
                // Example: PageSize 10, TotalRows 21, PageIndex 3, CurrentRows 1 gives
                // Math.Ceiling(2.1) = 3, so this page holds only the last row and the flag is set.
                // Page 1 never sets it.
                if (PageIndex > 1 && settings.CurrentRows == 1 && PageIndex == Math.Ceiling((decimal)settings.TotalRows / settings.PageSize))
                {
                    //Last row of last page
                    IsLastRow = true;
                }

                groupRoles.DataSource = items;
                groupRoles.DataKeyField = "Id";
                groupRoles.DataBind();
            }

            // With members still lacking a role, Add opens the client dialog; otherwise it only
            // shows an alert. Both return false to avoid a postback.
            if (ObsInternalService.IsExistsUsersWithoutRole(GroupId))
            {
                addRole.OnClientClick = string.Format("AddRoleToUser_onclick('{0}','{1}','{2}',true); return false;", HttpUtility.JavaScriptStringEncode(GroupKey), Server.UrlEncode(Group.DisplayName), GroupId);
            }
            else
            {
                addRole.OnClientClick = string.Format("alert(\"{0}\"); return false;", RsAlerts.NoEmployeesToAdd);
            }

            // Header text, button caption and text direction are set only on the first request.
            if (!Page.IsPostBack)
            {
                headerTable.InnerHtml = RsFieldLabels.RolesInGroup + " " + Server.HtmlEncode(Group.DisplayName);
                addRole.Text = RsButtons.Add;
                body.Attributes["dir"] = (Page as AdministrationPage).CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            }

            // Defines the deleteMessage JavaScript variable on every render, for client code to
            // use when confirming a delete.
            ClientScript.RegisterStartupScript(typeof(Page), "deleteConfirm",
                            "var deleteMessage = \"" + RsAlerts.ApproveDeleteQuestion + "\";", true);
		}

        private void DeleteRole(int userId)
        {
            string strText = string.Empty;

            IObsService2 obsService2 = GetService<IObsService2>();

            // The user's manager status is read first so the re-add keeps it unchanged.
            bool isManager = obsService2.IsUserGroupManager(userId);

            try
            {
                // Passing role id 0 clears the user's role in this group; this is how the delete
                // is carried out.
                ObsService.AddUserToGroup(userId, GroupId, 0, isManager, false);
                strText = RsAlerts.SuccessfullyDeleted;

                // After deleting the only row on the last page, that page no longer exists; e.g.
                // PageIndex 3 drops to 2 before OnPreRender rebinds.
                if (IsLastRow)
                {
                    IsLastRow = false;
                    if (PageIndex > 1)
                    {
                        PageIndex--;
                    }
                }
            }
            catch (Exception exc)
            {
                // A failed delete is reported to the user, and the exception is traced only when
                // design-time information tracing is enabled.
                strText = RsAlerts.FailedDeleteDataFromTable;

                if (DiagnosticUtility.Designtime.ShouldTraceInformation)
                {
                    DiagnosticUtility.Designtime.TraceErrorEvent("{0}\n{1}", exc.Message, exc.StackTrace);
                }
            }

            // The message is shown for both success and failure.
            IUIService uiService = GetService<IUIService>();
            uiService.ShowMessage(strText);
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion
    }
}
