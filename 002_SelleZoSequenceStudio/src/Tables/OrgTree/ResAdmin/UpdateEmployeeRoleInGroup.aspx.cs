/*
 * Edits the set of roles one employee holds in one group, with the group and employee ids taken
 * from the query string. Each list item shows a role checkbox and keeps the role's id in a hidden
 * field. Saving collects the ids of the checked roles into assignments and sends them in a single
 * service call for that group and employee. On success a startup script goes back to the roles
 * page; on failure an error is shown, and the distinct-role failure becomes a localized message
 * that names the role.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
    /// <summary>
    /// This page is used to modify the roles that a user has in an organization group.     
    /// </summary>
    public class UpdateEmployeeRoleInGroup : BasePages.ObsGroupSecuredPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl BodyTag;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.WebControls.Label HeaderLabel;
        protected System.Web.UI.WebControls.Label RolesSelectionLabel;
        protected SelleZo.Rad.Web.UI.RadListView RolesListView;
        protected System.Web.UI.UpdatePanel ButtonsUpdatePanel;
        protected Button SaveRolesButton;
        protected Button BackButton;

        /// <summary>
        /// Parsed from the query string on first use and then cached in view state for postbacks.
        /// </summary>
        private int GroupId
        {
            get
            {
                if (ViewState["GroupId"] == null)
                    ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);
                return ViewState.Get<int>("GroupId");
            }
        }

        /// <summary>
        /// Key sent in the return URL: "a" followed by the group id (for example, 15 gives "a15"),
        /// except that group id 8 gives "a" alone.
        /// </summary>
        private string GroupKey
        {
            get
            {
                if (GroupId == 8)
                    return "a";
                else
                    return "a" + GroupId;
            }
        }

        /// <summary>
        /// Parsed again on every access with int.Parse, so a missing or non-numeric EmpId throws.
        /// </summary>
        private int EmployeeId
        {
            get
            {
                return int.Parse(Request.QueryString["EmpId"]);
            }
        }

        private Group Group
        {
            get
            {
                return ObsService.GetGroupById(GroupId);
            }
        }

        /// <summary>
        /// Sets the inherited group field before base pre-init runs.
        /// </summary>
        protected override void OnPreInit(System.EventArgs e)
        {
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        /// <summary>
        /// Returns without saving when page validation fails.
        /// </summary>
        protected void SaveRolesButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var ObsServ = this.GetService<IObsService>();
                var roleAssignments = new List<RoleAssignment>();
                var addedRolesIds = new List<int>();

                // Unchecked roles are left out, so the service receives only the roles that should
                // remain.
                foreach (RadListViewItem item in RolesListView.Items)
                {
                    var chk = item.FindControl<System.Web.UI.WebControls.CheckBox>("RoleCheckBox");
                    if (chk.Checked == true)
                    {
                        roleAssignments.Add(new RoleAssignment()
                        {
                            TitleId = int.Parse(item.FindControl<System.Web.UI.WebControls.HiddenField>("RoleIdHidden").Value),
                            UserId = EmployeeId
                        });
                    }
                }

                ObsServ.UpdateUserRoleAssigmentsInGroup(GroupId, EmployeeId, roleAssignments);

                System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "navigateToRoles", string.Format("window.navigate('RolesInGroup.aspx?OrgID={0}&Key={1}');", GroupId, GroupKey), true);
            }
            catch (Exception ex)
            {
                // Takes the HelpLink text from the marker onwards and splits it on "-|-", using
                // the second piece as the role title. For example,
                // "...ExDistinctOrganizationRoleUsedMoreThanOnce-|-Auditor" splits into the marker
                // and "Auditor", and the message is formatted with "Auditor".
                if (!string.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExDistinctOrganizationRoleUsedMoreThanOnce"))
                {
                    var exIndex = ex.HelpLink.IndexOf("ExDistinctOrganizationRoleUsedMoreThanOnce");
                    var helpLinkText = ex.HelpLink.Substring(exIndex, ex.HelpLink.Length - exIndex);
                    var parsedMessage = helpLinkText.Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    this.GetService<IUIService>().ShowError(ex, string.Format(RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, (parsedMessage[1])));
                }
                else
                {
                    this.GetService<IUIService>().ShowError(ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// Each data item carries one role. Its name, selected state and id go into the checkbox
        /// and hidden field, and right-to-left users get an extra "rtl" class on the wrapper.
        /// </summary>
        protected void RolesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            RadListViewDataItem item = e.Item as RadListViewDataItem;
            if (item != null)
            {
                var empRole = (EmployeeRoles)item.DataItem;
                var roleWrapper = item.FindControl<System.Web.UI.WebControls.Panel>("RoleWrapper");
                var roleCheckBox = item.FindControl<System.Web.UI.WebControls.CheckBox>("RoleCheckBox");
                var roleIdHidden = item.FindControl<System.Web.UI.WebControls.HiddenField>("RoleIdHidden");
                roleCheckBox.Text = empRole.RoleName;
                roleCheckBox.Checked = empRole.Selected;
                roleIdHidden.Value = empRole.RoleId.ToString();

                if (!CurrentUser.CurrentUserInfo.Ltr)
                {
                    roleWrapper.CssClass += " rtl";
                }
            }
        }

        /// <summary>
        /// One row of the role list: the role's id and name, and whether the employee already holds
        /// it.
        /// </summary>
        private class EmployeeRoles
        {
            public int RoleId { get; set; }
            public string RoleName { get; set; }
            public bool Selected { get; set; }
        }

        /// <summary>
        /// Fills the header with the HTML-encoded group name and sets the labels that sit inside
        /// the Save and Back buttons.
        /// </summary>
        private void SetText()
        {
            HeaderLabel.Text = RsFieldLabels.UpdateRolesInGroup + " - " + AntiXss.HtmlEncode(Group.DisplayName);
            RolesSelectionLabel.Text = RsFieldLabels.Roles;

            //button labels
            SaveRolesButton.FindControl<System.Web.UI.WebControls.Label>("SaveRolesButtonLabel").Text = RsButtons.Save;
            BackButton.FindControl<System.Web.UI.WebControls.Label>("BackButtonLabel").Text = RsButtons.Back;
        }
    }
}
