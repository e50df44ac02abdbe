/*
 * Assigns employees, with optional roles, to the group named by the GroupId query value. The page
 * lists roles as checkboxes and shows a paged, searchable employee list. Employees are copied into
 * a selected list, and paging happens through marker items whose values are "-99" (next) and "+99"
 * (previous). The page number lives in ViewState, while totalRows and the bound-row counter are
 * rebuilt on each request by RefreshAvailableMembers and the item-bound handler. Typing in the
 * search box triggers a delayed postback that resets to the first page. Saving builds one
 * assignment per employee and role pair and then navigates back to the group's employee list.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    using Data = SelleZo.Sequence.Data; // found before the SelleZo.Sequence.Design.Web.UI.Data namespace

    public partial class AddRolesInGroup : ObsGroupSecuredPage
    {
        #region Nested Types

        /// <summary>
        /// Carries the search text, the zero-based page and the page size into GetEmployees.
        /// Afterwards TotalCount is read back as the total number of matches used for paging.
        /// </summary>
        private class MemberListSearchContext
        {
            public IServiceProvider Provider { get; set; }
            public string Search { get; set; }
            public int Page { get; set; }
            public int Rows { get; set; }
            public int TotalCount { get; set; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Page size, used both for querying and for deciding whether a "next" marker is needed.
        /// </summary>
        const int rowsPerPage = 15;

        #endregion

        #region Fields

        /// <summary>
        /// These are plain fields, not ViewState, so they start at zero on every request and only
        /// reflect the binding done in this request.
        /// </summary>
        private int totalRows;
        private int rowsBoundToAvailableList;

        protected Literal PageDescriptionLiteral;
        protected Label EmployeesSelectionLabel;
        protected Panel EmployeeSearchPanel;
        protected TextBox EmployeeSearchTextBox;
        protected UpdatePanel EmployeesUpdatePanel;
        protected RadListBox AvailableEmployeesListBox;
        protected RadListBox SelectedEmployeesListBox;
        protected CustomValidator SelectedEmployeesValidator;
        protected Label RolesSelectionLabel;
        protected RadListView RolesListView;
        protected UpdatePanel ButtonsUpdatePanel;
        protected Button SaveRolesButton;
        protected Button BackButton;

        #endregion

        #region Properties

        private int CurrentPageNumber
        {
            // The page number is zero-based and defaults to 0 when nothing is stored yet. It must
            // survive postbacks because the paging markers only move it by one.
            get { return ViewState.Get("CurrentPageNumber", 0); }
            set { ViewState.Set("CurrentPageNumber", value); }
        }

        private int GroupId
        {
            get
            {
                // The id is read from the query string once and then cached in ViewState, so later
                // postbacks reuse it.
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
                return (GroupId == 8) ? "a" : ("a" + GroupId);
            }
        }

        private Sequence.Obs.Group Group
        {
            // The group is not cached: each read calls the service again, so SetText performs two
            // lookups.
            get { return ObsService.GetGroupById(GroupId); }
        }

        #endregion
        #region Event Handlers

        protected override void OnPreInit(EventArgs e)
        {
            int groupId = GetGroupId(Request["GroupId"]);

            group = ObsService.GetGroupById(groupId);

            base.OnPreInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Each keystroke calls the debounce function that RegisterClientControls emits.
            EmployeeSearchTextBox.Attributes["onkeyup"] = "OnEmployeeSearchValueChange();";
            // Reassigning the value on focus places the caret after the existing text.
            EmployeeSearchTextBox.Attributes["onfocus"] = "this.value = this.value;";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            AvailableEmployeesListBox.Localization.ToRight = RsButtons.Add;
            AvailableEmployeesListBox.Localization.ToLeft = RsButtons.Remove;

            // Roles, texts and the first employee page are bound only on the first load. On
            // postbacks they come back from view state, and paging or search rebinding happens in
            // the event handlers.
            if (!IsPostBack)
            {
                if (!CurrentUser.CurrentUserInfo.Ltr)
                {
                    AvailableEmployeesListBox.ButtonSettings.Position = ListBoxButtonPosition.Left;
                    EmployeeSearchPanel.CssClass += " rtl";
                }

                // Roles are sorted by title before binding; RolesListViewItemDataBound fills each
                // checkbox and its hidden id.
                IEnumerable<OrganizationRole> roles = ObsService.GetOrganizationRoles().OrderBy(or => or.RoleTitle);
                RolesListView.DataSource = roles;
                RolesListView.DataBind();

                BackButton.NavigateUrl = string.Format("../OrganizationTree/EmployeesInGroup.aspx?GroupId={0}", GroupId);

                SetText();

                RefreshAvailableMembers();
            }

            // The search script is registered on every request, including partial postbacks, so
            // the debounce function and the focus call stay available after each update.
            RegisterClientControls();
        }

        protected override string GetPermissionViolationMessage()
        {
            return string.Format("You don't have sufficient permissions to add employees and roles to the '{0}' department.", group.DisplayName);
        }

        protected void SaveRolesButtonClick(object sender, EventArgs e)
        {
            // The check is needed because the save must not run when SelectedEmployeesValidator
            // has failed.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // This local service shadows the inherited ObsService member for the rest of the
                // method.
                IObsService ObsService = GetService<IObsService>();
                List<RoleAssignment> roleAssignmentList = new List<RoleAssignment>();
                List<int> roles = new List<int>();

                // Role ids come from the hidden field paired with each checked checkbox.
                foreach (RadListViewItem item in RolesListView.Items)
                {
                    if (item.FindControl<CheckBox>("RoleCheckBox").Checked)
                    {
                        roles.Add(int.Parse(item.FindControl<HiddenField>("RoleIdHidden").Value));
                    }
                }

                // This builds the cross product of selected employees and checked roles. For
                // example, 2 employees and 3 roles give 6 assignments, while 2 employees and no
                // roles give 2 assignments with only UserId set.
                for (int i = 0; i < SelectedEmployeesListBox.Items.Count; i++)
                {
                    int membersLength = roles.Count;

                    if (membersLength > 0)
                    {
                        for (int j = 0; j < membersLength; j++)
                        {
                            RoleAssignment roleAssignment = new RoleAssignment
                            {
                                TitleId = roles[j],
                                UserId = int.Parse(SelectedEmployeesListBox.Items[i].Value)
                            };
                            roleAssignmentList.Add(roleAssignment);
                        }
                    }
                    else
                    {
                        roleAssignmentList.Add(new RoleAssignment() { UserId = int.Parse(SelectedEmployeesListBox.Items[i].Value) });
                    }
                }

                ObsService.AddRoleAssigmentsToGroup(GroupId, roleAssignmentList);

                ScriptManager.RegisterStartupScript(this, GetType(), "navigateToRoles", String.Format("window.location.href = '../OrganizationTree/EmployeesInGroup.aspx?GroupId={0}';", GroupId), true);
            }
            catch (Exception ex)
            {
                // Only this error is recognised through a marker in HelpLink, with fields
                // separated by "-|-". For example, a HelpLink ending in
                // "ExDistinctOrganizationRoleUsedMoreThanOnce-|-Manager" splits into the marker
                // and "Manager", and parts[1] fills the message.
                if (!String.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExDistinctOrganizationRoleUsedMoreThanOnce"))
                {
                    int index = ex.HelpLink.IndexOf("ExDistinctOrganizationRoleUsedMoreThanOnce");
                    string[] parts = ex.HelpLink.Substring(index, ex.HelpLink.Length - index).Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);
                    GetService<IUIService>().ShowError(ex, String.Format(RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, parts[1]));
                }
                else
                {
                    GetService<IUIService>().ShowError(ex, ex.Message);
                }
            }
        }

        protected void RolesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
        {
            RadListViewDataItem dataItem = e.Item as RadListViewDataItem;

            if (dataItem != null)
            {
                OrganizationRole organizationRole = (OrganizationRole)dataItem.DataItem;
                Panel roleWrapper = dataItem.FindControl<Panel>("RoleWrapper");
                CheckBox roleCheckBox = dataItem.FindControl<CheckBox>("RoleCheckBox");
                HiddenField roleIdHidden = dataItem.FindControl<HiddenField>("RoleIdHidden");

                if (!CurrentUser.CurrentUserInfo.Ltr)
                {
                    roleWrapper.CssClass += " rtl";
                }

                // CheckBox text is written out without encoding, so the role title is HTML-encoded
                // here.
                roleCheckBox.Text = AntiXss.HtmlEncode(organizationRole.RoleTitle);
                roleIdHidden.Value = organizationRole.RoleId.ToString();
            }
        }

        protected void SelectedEmployeesValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // An employee selection is required only when at least one role is listed; otherwise
            // IsValid keeps its default.
            if (RolesListView.Items.Count > 0)
            {
                args.IsValid = SelectedEmployeesListBox.Items.Count > 0;
            }
        }

        protected void EmployeeSearchTextBoxTextChanged(object sender, EventArgs e)
        {
            // Any new search starts again from the first page.
            CurrentPageNumber = 0;

            RefreshAvailableMembers();

            // The search box gets focus back after the partial postback replaces the list.
            ScriptManager.RegisterStartupScript(EmployeeSearchTextBox, EmployeeSearchTextBox.GetType(), "focus", string.Format(@"$(""#{0}"").focus();", EmployeeSearchTextBox.ClientID), true);
        }

        protected void EmployeesDataSourceContextCreating(object sender, Sequence.Web.UI.EntityDataSourceContextEventArgs e)
        {
            e.DataContext = Data.DataContextManager.CreateDataContext("sys:Employees", this);
        }

        protected void EmployeesDataSourceSelecting(object sender, Sequence.Web.UI.EntityDataSourceSelectEventArgs e)
        {
            // The current search text is passed as the data source's name parameter.
            e.WhereParameters["name"] = EmployeeSearchTextBox.Text;
        }

        protected void AvailableEmployeesListBoxItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            var dataRow = e.Item.DataItem as IDataRow;
            if (dataRow != null)
            {
                // Employees with an email are shown as "Name (Email)"; the others keep the text
                // set by binding.
                if (!String.IsNullOrEmpty(dataRow.Field<string>("Email")))
                {
                    e.Item.Text = string.Format("{0} ({1})", dataRow["Name"], dataRow["Email"]);
                }
            }
            // Every bound item is counted, so OnAvailableMembersDataBound can tell whether a full
            // page came back.
            rowsBoundToAvailableList++;
        }

        protected void OnAvailableMembersDataBound(object sender, EventArgs e)
        {
            // A "next" marker is added only when a full page was bound. For example, page 0 with
            // 40 matches and 15 rows bound adds it, while page 2 with 10 rows bound does not.
            if (CurrentPageNumber * rowsPerPage < totalRows && rowsBoundToAvailableList == rowsPerPage)
            {
                AvailableEmployeesListBox.Items.Add(new RadListBoxItem("...", "-99"));
            }

            if (CurrentPageNumber > 0)
            {
                AvailableEmployeesListBox.Items.Insert(0, new RadListBoxItem("...", "+99"));
            }

        }

        protected void SourceRadListBox_Transferring(object sender, RadListBoxTransferringEventArgs e)
        {
            // The built-in move is cancelled because items are copied rather than moved, and
            // paging markers must never be transferred.
            e.Cancel = true;

            RadListBox SelectedMembersListBox = SelectedEmployeesListBox;
            RadListBox SourceListBox = (RadListBox)sender;

            // When the destination is the sender itself, the user is moving an item back, so it is
            // removed from the selected list.
            if (e.DestinationListBox.ID != ((RadListBox)sender).ID)
            {
                // Only the first transferred item is checked for a paging marker; a marker changes
                // the page and rebinds instead of transferring anything.
                if (e.Items[0].Value == "-99")
                {
                    CurrentPageNumber++;
                    RefreshAvailableMembers();
                    return;
                }
                else if (e.Items[0].Value == "+99")
                {
                    CurrentPageNumber--;
                    RefreshAvailableMembers();
                    return;
                }

                TransferItem(SourceListBox, e.DestinationListBox);
            }
            else
            {
                RemoveItem(SelectedMembersListBox);
            }
        }

        private void TransferItem(RadListBox source, RadListBox destination)
        {
            // The copy is skipped when nothing is selected, when a paging marker is selected, or
            // when the destination already holds that value. The source keeps its item.
            if (source.SelectedIndex != -1 && source.SelectedValue != "-99" &&
                source.SelectedValue != "+99")
            {
                if (destination.FindItemByValue(source.SelectedItem.Value) == null)
                {
                    destination.Items.Add(new RadListBoxItem(source.SelectedItem.Text, source.SelectedItem.Value));
                }
            }
        }

        private void RemoveItem(RadListBox listBox)
        {
            listBox.SelectedItem.Remove();
        }

        #endregion
        #region Private Methods

        private void RefreshAvailableMembers()
        {
            MemberListSearchContext context = new MemberListSearchContext()
            {
                Search = string.IsNullOrEmpty(EmployeeSearchTextBox.Text) ? null : EmployeeSearchTextBox.Text,
                Page = CurrentPageNumber,
                Rows = rowsPerPage,
                Provider = this
            };

            IQueryable<IDataRow> dataRows = null;
            dataRows = GetEmployees(context);

            totalRows = context.TotalCount;

            AvailableEmployeesListBox.DataSource = dataRows;
            AvailableEmployeesListBox.DataBind();
        }

        private void SetText()
        {
            EmployeesSelectionLabel.Text = RsTableNames.Employees;

            ((ObsMaster)Master).PageTitle = RsFieldLabels.AddEmployeesRolesInGroup + " - " + Group.DisplayName;

            AvailableEmployeesListBox.Header.FindControl<Label>("AvailableEmployeesLabel").Text = RsTableNames.Employees;
            SelectedEmployeesListBox.Header.FindControl<Label>("SelectedEmployeesLabel").Text = RsTableNames.SelectedEmployees;

            RolesSelectionLabel.Text = RsFieldLabels.Roles;

            SaveRolesButton.FindControl<Label>("SaveRolesButtonLabel").Text = RsButtons.Save;
            BackButton.FindControl<Label>("BackButtonLabel").Text = RsButtons.Cancel;

            // The literal renders raw markup, so the group name is HTML-encoded before it is
            // inserted.
            PageDescriptionLiteral.Text = string.Format(RsText.AddEmployeeToGroupPageDescription, AntiXss.HtmlEncode(Group.DisplayName));
        }

        private void RegisterClientControls()
        {
            StringBuilder script = new StringBuilder();

            script.Append("var searchTimeout;\n");
            // This is a debounce: each keystroke cancels the pending timer, and only after 500 ms
            // without typing does the page post back on behalf of the search box with the argument
            // "searchEmployee".
            script.Append("function OnEmployeeSearchValueChange() { if(searchTimeout) { clearTimeout(searchTimeout); searchTimeout = null; }");
            script.AppendFormat("searchTimeout = setTimeout(function() {{ {0}; clearTimeout(searchTimeout); }}, 500); }}", Page.ClientScript.GetPostBackEventReference(EmployeeSearchTextBox, "searchEmployee"));
            script.AppendFormat(@"$(""#{0}"").focus();", EmployeeSearchTextBox.ClientID);

            // The script is registered against the search box so that it is also emitted when a
            // partial postback updates that control.
            ScriptManager.RegisterStartupScript(EmployeeSearchTextBox, EmployeeSearchTextBox.GetType(), "searchEmployees", script.ToString(), true);
        }

        #endregion
    }
}
