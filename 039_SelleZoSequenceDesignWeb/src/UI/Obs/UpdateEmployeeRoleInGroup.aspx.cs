/*
 * Lets a user choose which roles an employee holds in a group. The group and employee come from
 * the query string, and the group id is cached in ViewState. Each list item binds an EmployeeRoles
 * record to a checkbox and a hidden role id. On save, the checked items become RoleAssignments
 * sent to IObsService, and a startup script then returns the browser to RolesInGroup.aspx.
 * Failures are shown through IUIService, with a dedicated message when a distinct role is used
 * more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Tables.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using CheckBox = System.Web.UI.WebControls.CheckBox;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using Panel = System.Web.UI.WebControls.Panel;
using Label = System.Web.UI.WebControls.Label;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class UpdateEmployeeRoleInGroup: ObsGroupSecuredPage
    {
        private int GroupId
        {
            get
            {
                // The first read parses the query string and stores the result. Later reads,
                // including on postback, use the stored value.
                if (ViewState["GroupId"] == null)
                {
                    ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);
                }

                return ViewState.Get<int>("GroupId");
            }
        }

        private string GroupKey
        {
            get
            {
                // Group 8 gives "a"; any other id is appended, so 12 gives "a12".
                if (GroupId == 8)
                {
                    return "a";
                }
                return "a" + GroupId;
            }
        }

        private int EmployeeId
        {
            get
            {
                // Parsed from the query string on every access; int.Parse throws if EmpId is
                // missing or not numeric.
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

        protected override void OnPreInit(EventArgs e)
        {
            // Request[...] also searches form, cookie and server variables, whereas GroupId reads
            // only the query string.
            int groupId = GetGroupId(Request["GroupId"]);
            group = ObsService.GetGroupById(groupId);
            base.OnPreInit(e);
        }

        protected void SaveRolesButtonClick(object sender, EventArgs e)
        {
            // On an invalid page nothing is saved and no navigation happens.
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                var agGroupRoleAssignmentService = GetService<IObsService>();

                // Get the checked role ids
                List<RoleAssignment> checkedRoleAssigments = new List<RoleAssignment>();
                foreach (RadListViewItem item in RolesListView.Items)
                {
                    if (item.FindControl<CheckBox>("RoleCheckBox").Checked)
                    {
                        // The hidden field carries back the role id written during data binding.
                        checkedRoleAssigments.Add(new RoleAssignment { TitleId = int.Parse(item.FindControl<HiddenField>("RoleIdHidden").Value), UserId = this.EmployeeId });
                    }
                }

                // The navigation script is registered only after the update succeeds. For group 12
                // it goes to RolesInGroup.aspx?OrgID=12&Key=a12.
                agGroupRoleAssignmentService.UpdateUserRoleAssigmentsInGroup(GroupId, EmployeeId, checkedRoleAssigments);

                //Navigate back to the page of the roles in group
                ScriptManager.RegisterStartupScript(this, GetType(), "navigateToRoles", string.Format("window.location.href = 'RolesInGroup.aspx?OrgID={0}&Key={1}';", GroupId, GroupKey), true);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExDistinctOrganizationRoleUsedMoreThanOnce"))
                {
                    int index = ex.HelpLink.IndexOf("ExDistinctOrganizationRoleUsedMoreThanOnce");
                    string[] stringSeparators = new[] { "-|-" };
                    // Takes the text from the marker onward and splits it on "-|-". For
                    // "…ExDistinctOrganizationRoleUsedMoreThanOnce-|-X", the second piece, X,
                    // fills the alert text.
                    string[] exceptionDetails = ex.HelpLink.Substring(index, ex.HelpLink.Length - index).Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                    GetService<IUIService>().ShowError(ex, string.Format(SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, exceptionDetails[1]));
                }
                else
                {
                    GetService<IUIService>().ShowError(ex, ex.Message);
                }
            }
        }

        protected void RolesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            // Items that are not data items are skipped.
            RadListViewDataItem item = e.Item as RadListViewDataItem;
            if (item != null)
            {
                var roleModel = (EmployeeRoles)item.DataItem;

                Panel roleWrapper = item.FindControl<Panel>("RoleWrapper");
                CheckBox roleCheckBox = item.FindControl<CheckBox>("RoleCheckBox");
                HiddenField roleIdHidden = item.FindControl<HiddenField>("RoleIdHidden");

                roleCheckBox.Text = roleModel.RoleName;
                roleCheckBox.Checked = roleModel.Selected;
                roleIdHidden.Value = roleModel.RoleId.ToString();

                // Users whose layout is not left-to-right get an rtl class added to the wrapper.
                if (!CurrentUser.CurrentUserInfo.Ltr)
                {
                    roleWrapper.CssClass += " rtl";
                }
            }
        }

        class EmployeeRoles
        {
            public int RoleId
            {
                get; set;
            }

            public string RoleName
            {
                get; set;
            }

            public bool Selected
            {
                get; set;
            }
        }

        private void SetText()
        {
            // The group name is HTML-encoded before it goes into the label, while the resource
            // strings are used as they are.
            HeaderLabel.Text = Tables.Resources.RsFieldLabels.UpdateRolesInGroup + " - " + AntiXss.HtmlEncode(Group.DisplayName);
            RolesSelectionLabel.Text = Tables.Resources.RsFieldLabels.Roles;
            SaveRolesButton.FindControl<Label>("SaveRolesButtonLabel").Text = Tables.Resources.RsButtons.Save;
            BackButton.FindControl<Label>("BackButtonLabel").Text = Tables.Resources.RsButtons.Back;
        }
    }
}
