/*
 * Runs a wizard page that either edits one existing table permission or creates new ones for a set
 * of users and groups. When the permissionId query value matches a stored record, OnPreRender
 * preloads the access level and subgroup flag on the first request, and applying updates that
 * record. Otherwise the user fills a selection list kept in ViewState under "Permissions", either
 * from a paged list of people or from the organization tree through a hidden field. Applying saves
 * one record per entry with the same access level, then resets the form. On success, both paths
 * redirect to TablePermissions.aspx with the same query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Management;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Rad.Web.UI;
using Group = SelleZo.Sequence.Obs.Group;
using SelleZo.Sequence.ProcessModel;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    /// <summary>
    /// Holds the text and value of a destination list box item so OnAddGroupButtonClick can look
    /// for an entry with the same id before adding a group.
    /// </summary>
    public class GroupListItems
    {
        public GroupListItems(string Name, string Id)
        {
            GroupListName = Name;
            GroupListId = Id;
        }

        public string GroupListName { get; set; }
        public string GroupListId { get; set; }
    }

    /// <summary>
    /// Carries the search text, zero-based page index, page size and provider into GetEmployees.
    /// RefreshAvailableEmployees reads TotalCount back after that call and uses it for the paging
    /// check.
    /// </summary>
    public class EmployeesListSearchContexts
    {
        public IServiceProvider Provider { get; set; }
        public string Search { get; set; }
        public int Page { get; set; }
        public int Rows { get; set; }
        public int TotalCount { get; set; }
    }

    public partial class TablePermissionEditor : EntityQueryPage
    {
        /// <summary>
        /// Page size of the available-people list. OnAvailableEmployeesDataBound also compares it
        /// with the bound row count to tell whether the page came back full.
        /// </summary>
        private static readonly int rowsPerPage = 15;
        /// <summary>
        /// Set by RefreshAvailableEmployees before it binds. It is a page field, so it only holds a
        /// value within the current request.
        /// </summary>
        private int totalRows;
        /// <summary>
        /// Counts the items bound into the source list box in this request. A count equal to
        /// rowsPerPage means the page was full, so a next page may exist.
        /// </summary>
        private int rowsBoundToAvailableList;
        /// <summary>
        /// Set by AddTablePermissionRecordToDB or UpdateTablePermissionRecord when the service
        /// throws. OnApplyAndAddNext checks it to stop before resetting the form and redirecting.
        /// </summary>
        private bool permissionSaveFailed;



        protected WizardForm WizardForm;
        protected WizardTemplatedPage AssignPermissionsPage;
        protected HtmlInputHidden hiddenGrouptValue;
        /// <summary>
        /// Zero-based page of the available-people list. It is kept in ViewState so it survives
        /// postbacks; the "..." paging items move it up and down, and a search sets it back to 0.
        /// </summary>
        private int CurrentPageNumber
        {
            get { return ViewState.Get("CurrentPageNumber", 0); }
            set { ViewState.Set("CurrentPageNumber", value); }
        }
        public string EntityType
        {
            get { return System.Web.HttpContext.Current.Request.QueryString["EntityType"]; }
        }
        public string EntityName
        {
            get { return System.Web.HttpContext.Current.Request.QueryString["Name"]; }
        }

        /// <summary>
        /// A missing or empty permissionId gives Guid.Empty, which means create mode. A malformed
        /// value makes the Guid constructor throw.
        /// </summary>
        public Guid PermissionId
        {
            get
            {
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["permissionId"]))
                {
                    return new Guid(HttpContext.Current.Request.QueryString["permissionId"]);
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Calls the service on every read, with no caching. OnApplyAndAddNext and
        /// UpdateTablePermissionRecord each read it again. A null result puts the page in create
        /// mode.
        /// </summary>
        public TablePermission TablePermission { get { return AuthenticationService2.GetTablePermission(PermissionId); } }

        public SelleZo.Sequence.Security.IAuthorizationService2 AuthenticationService2
        {
            get { return SelleZo.Sequence.Runtime.WorkflowEngineExtensions.GetServiceWithCheck<IAuthorizationService2>(Engine); }
        }

        public SelleZo.Sequence.Security.IAuthorizationService AuthenticationService
        {
            get { return SelleZo.Sequence.Runtime.WorkflowEngineExtensions.GetServiceWithCheck<IAuthorizationService>(Engine); }
        }        
        public SelleZo.Sequence.Runtime.IObsService ObsService { get { return this.GetService<IObsService>(); } }

        /// <summary>
        /// The source of truth for the destination list box, which is rebound from it after every
        /// change. The box's item indices therefore line up with list indices, which RemoveAt
        /// relies on.
        /// </summary>
        private List<EntitySelectedForPermission> PermissionList
        {
            get { return ViewState.Get<List<EntitySelectedForPermission>>("Permissions"); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var messageSection = WizardForm.WizardPages[0].FindControl<HtmlGenericControl>("AddPermissionSection");
            messageSection.Visible = true;
            var entityTypeDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
            var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
            // The client double-click handler is attached only when the entity type text is
            // exactly "Groups".
            destinationradlistbox.OnClientItemDoubleClicking = entityTypeDropDown.SelectedItem.Text.CompareTo("Groups") == 0 ? "RemoveGroup" : "";

            var tablePermission = TablePermission;

            // Edit mode needs both a non-empty id and a record found for it.
            if (PermissionId != Guid.Empty && tablePermission != null)
            {
                var permissionDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown");
                var addNewItemPage = WizardForm.ActivePage as WizardTemplatedPage;

                // Preloading only on the first request keeps the values the user changes on later
                // postbacks.
                if (!IsPostBack)
                {
                    messageSection.Visible = false;
                    // The permission drop-down values are the integer values of
                    // TablePermissionAccess; OnApplyAndAddNext parses them back the same way.
                    permissionDropDown.TrySetSelectedValue(((int)tablePermission.PermissionAccess).ToString());
                    addNewItemPage.Title = "Edit Permission - " + EntityName;
                    if (EntityType.CompareTo("Group") == 0)
                    {
                        WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked =
                            tablePermission.IsEntireOrganization;
                    }
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Event wiring is not kept across requests, so these handlers are attached on every
            // load. They must be attached before RefreshAvailableEmployees binds, or the row count
            // and the paging items would not be produced.
            var sourceRadlistbox = WizardForm.WizardPages[0].FindControl <RadListBox>("SourceRadListBox");
            sourceRadlistbox.DataBound += OnAvailableEmployeesDataBound;
            sourceRadlistbox.ItemDataBound += OnAvailableEmployeesItemDataBound;

            if (!IsPostBack)
            {
                RefreshAvailableEmployees();
                // The empty selection list is created only on the first request; postbacks restore
                // it from ViewState.
                this.ViewState.Set("Permissions", new List<EntitySelectedForPermission>());
            }

            var addGroupButton = WizardForm.WizardPages[0].FindControl <Button>("addGroupButton");
            var addUserButton = WizardForm.WizardPages[0].FindControl<Button>("addUserButton");
            var removeGroupButton = WizardForm.WizardPages[0].FindControl<Button>("removeGroupButton");
            var groupHiddenInput = WizardForm.WizardPages[0].FindControl<TextBox>("SearchTextBox");

            

            this.RegisterControlOnClient(hiddenGrouptValue);
            this.RegisterControlOnClient(addGroupButton);
            this.RegisterControlOnClient(removeGroupButton);
            this.RegisterControlOnClient(groupHiddenInput);

            

            EventHandler onClick = (o, ev) => OnAddGroupButtonClick(o, ev);
            addGroupButton.Click += onClick;
            addUserButton.Click += OnAddItem;
            removeGroupButton.Click += OnRemoveGroupButtonClick;

           
        }

        /// <summary>
        /// Removes by the selected index. This is valid because the destination box is always bound
        /// straight from PermissionList in the same order. Nothing happens when no item is
        /// selected.
        /// </summary>
        private void OnRemoveGroupButtonClick(object sender, EventArgs e)
        {
            var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
            if (destinationradlistbox.SelectedIndex == -1)
            {
                return;
            }
            PermissionList.RemoveAt(destinationradlistbox.SelectedIndex);
            destinationradlistbox.DataSource = PermissionList;
            destinationradlistbox.DataBind();
        }

        /// <summary>
        /// The organization id comes from the hidden field. A value that does not parse leaves
        /// organizationId at 0. Any exception from the lookup or the binding ends the handler
        /// without a message.
        /// </summary>
        private void OnAddGroupButtonClick(object sender, EventArgs e)
        {
            var organizationIdstr = hiddenGrouptValue.Value;
            int organizationId;
            int.TryParse(organizationIdstr, out organizationId);
            try
            {
                var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
                // Takes a snapshot of the current destination items so the new group id can be
                // compared, as a string, with each item value.
                var destinagtionitems = destinationradlistbox.Items.ToList()
                    .Select(i => new GroupListItems(i.Text, i.Value))
                    .ToList();
                if (destinagtionitems.Count > 0)
                {
                    if (destinagtionitems.Where(i => i.GroupListId.CompareTo(organizationId.ToString()) == 0)
                            .Select(ii => ii)
                            .FirstOrDefault() != null)
                        return;
                }

                // The item type "Group" matches the case in OnApplyAndAddNext that saves the entry
                // with a group id.
                var group = ObsService.GetGroupById(organizationId);
                PermissionList.Add(new EntitySelectedForPermission
                {
                    Id = group.GroupId.ToString(),
                    Name = group.DisplayName,
                    Type = "Group"
                });

                destinationradlistbox.DataSource = PermissionList;
                destinationradlistbox.DataBind();
            }
            catch (Exception)
            {
            }
        }

        private void OnAvailableEmployeesItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            rowsBoundToAvailableList++;
        }

        /// <summary>
        /// Adds the paging items. Example: page 0, 40 total, 15 bound gives (0+1)*15=15&lt;40, so
        /// "-99" is appended as a forward link. On page 2, 3*15=45 is not below 40, so there is no
        /// forward link, but page&gt;0 inserts "+99" at the top as a back link.
        /// </summary>
        private void OnAvailableEmployeesDataBound(object sender, EventArgs e)
        {
            var availableEmployeesListBox = WizardForm.WizardPages[0].FindControl<RadListBox>("SourceRadListBox");
            if ((CurrentPageNumber + 1) * rowsPerPage < this.totalRows && rowsBoundToAvailableList == rowsPerPage)
            {
                availableEmployeesListBox.Items.Add(new RadListBoxItem("...", "-99"));
            }

            if (CurrentPageNumber > 0)
            {
                availableEmployeesListBox.Items.Insert(0, new RadListBoxItem("...", "+99"));
            }
        }

        /// <summary>
        /// Reloads the current page of people from the search box and CurrentPageNumber. An empty
        /// search becomes null.
        /// </summary>
        private void RefreshAvailableEmployees()
        {
            var searchBoxText = WizardForm.WizardPages[0].FindControl<TextBox>("SearchTextBox");
            var availableEmployeesListBox = WizardForm.WizardPages[0].FindControl<RadListBox>("SourceRadListBox");

            var employeesListSearchContext = new EmployeesListSearchContexts
            {
                Search = string.IsNullOrEmpty(searchBoxText.Text) ? null : searchBoxText.Text,
                Page = CurrentPageNumber,
                Rows = rowsPerPage,
                Provider = WorkflowRuntime.Engine
            };
            availableEmployeesListBox.DataSource = GetEmployees(employeesListSearchContext);
            // totalRows must be set before DataBind, because the DataBound handler reads it during
            // the bind.
            this.totalRows = employeesListSearchContext.TotalCount;
            availableEmployeesListBox.DataBind();
        }



        /// <summary>
        /// Index 0 shows the people list and hides the tree; index 1 shows the organization tree,
        /// its add button and the subgroup checkbox. Any other index just reloads people.
        /// </summary>
        protected void OnEntityTypeDropDownSelectedIndexChanged(object sender, EventArgs e)
        {
            var entityTypeDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
            var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
            switch (entityTypeDropDown.SelectedIndex)
            {
                case 0:
                    WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Visible = false;
                    DisplayGroupsControl(false);
                    DisplayUsersAndProcessListControl(true);
                    RefreshAvailableEmployees();
                    break;
                case 1:
                    WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Visible = true;
                    DisplayGroupsControl(true);
                    DisplayUsersAndProcessListControl(false);
                    break;
                default:
                    RefreshAvailableEmployees();
                    break;
            }


        }

        /// <summary>
        /// The cascade drop-down is usable only while the checkbox is checked.
        /// </summary>
        protected void OnPublichCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            var cascadeLevel = WizardForm.WizardPages[0].FindControl<DropDownList>("CascadeDropDown");
            if (!((CheckBox)sender).Checked)
            {
                cascadeLevel.Enabled = false;
            }
            else
            {
                cascadeLevel.Enabled = true;
            }
        }


        /// <summary>
        /// In edit mode, updates the loaded record. In create mode, saves every selected entry,
        /// then clears the selection and shows the people list again. Both paths redirect only when
        /// no save failed.
        /// </summary>
        protected void OnApplyAndAddNext(object sender, EventArgs e)
        {
            int userId = 0;
            int groupId = 0;
            var tableId = TableId;

            var entityTypeDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
            string entityType = entityTypeDropDown.SelectedItem.Text;

            var isEntireOrganization = false;
            var permissionDropDown = WizardForm.WizardPages[0].FindControl<DropDownList>("PermissionDropDown");
            // int.Parse throws if the selected value is not numeric.
            var permissionAccess = (SelleZo.Sequence.Security.TablePermissionAccess)
                int.Parse(permissionDropDown.SelectedValue);



            // A record found for PermissionId means edit mode; the subgroup flag applies only when
            // the query string type is "Group".
            if (TablePermission != null)
            {
                if (EntityType.CompareTo("Group") == 0)
                {
                    isEntireOrganization = WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                }
                UpdateTablePermissionRecord(permissionAccess, isEntireOrganization);
                if (permissionSaveFailed)
                {
                    return;
                }
            }
            else if (PermissionList == null || PermissionList.Count == 0)
            {
                // Create mode with nothing selected shows an error and stays on the page.
                this.GetService<IUIService>().ShowError("Please select at least one item.");
                return;
            }
            else
            {
                // Each entry is saved on its own, and types other than "Users" and "Group" are
                // skipped. A failing save sets permissionSaveFailed inside
                // AddTablePermissionRecordToDB, and the loop carries on with the rest.
                foreach (var item in PermissionList)
                {
                    userId = 0;
                    groupId = 0;
                    // Reset for each entry so one group's id or subgroup flag never carries over
                    // into the next entry.
                    isEntireOrganization = false;

                    var type = item.Type;
                    switch (type)
                    {
                        case "Users":
                            userId = int.Parse(item.Id);
                            try
                            {
                                AddTablePermissionRecordToDB(userId, groupId, permissionAccess, isEntireOrganization);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        case "Group":
                            groupId = int.Parse(item.Id);
                            // The single subgroup checkbox applies to every selected group.
                            isEntireOrganization = WizardForm.WizardPages[0].FindControl<CheckBox>("PropagateToSubgroupsCheckBox").Checked;
                            try
                            {
                                AddTablePermissionRecordToDB(userId, groupId, permissionAccess, isEntireOrganization);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        default:
                            break;
                    }

                }

                // Returning here leaves the selection and form as they were, so the error message
                // shown by the save stays visible.
                if (permissionSaveFailed)
                {
                    return;
                }

                var entityTypeDropdown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
                var destinationListBoxControl = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
                WizardForm.WizardPages[0].FindControl<TextBox>("SearchTextBox").Text = "";

                // Clears in place, so the ViewState entry still refers to the same list object.
                PermissionList.RemoveRange(0, PermissionList.Count);
                destinationListBoxControl.DataSource = PermissionList;
                destinationListBoxControl.DataBind();

                entityTypeDropdown.SelectedIndex = 0;
                DisplayGroupsControl(false);
                DisplayUsersAndProcessListControl(true);
                RefreshAvailableEmployees();
            }
            // Reached in edit mode after a successful update and in create mode after the reset.
            ReturnToPreviusePage(sender, e);
        }

        /// <summary>
        /// Passing false to Redirect lets the page lifecycle finish. The current query string is
        /// passed on to the list page.
        /// </summary>
        protected void ReturnToPreviousePage(object sender, EventArgs e)
        {
            Response.Redirect(string.Format("TablePermissions.aspx{0}",
                Request.Url.Query), false);
        }

        /// <summary>
        /// Builds one record for either a user or a group; the id that is not used stays 0. The
        /// role, cascade and public mode are fixed. Service errors are caught, flagged and shown to
        /// the user, not rethrown.
        /// </summary>
        protected void AddTablePermissionRecordToDB(int userId, int organizationId, SelleZo.Sequence.Security.TablePermissionAccess permissionAccess, bool isEntireOrganization)
        {
            var tablePermissionRecord = new SelleZo.Sequence.Security.TablePermission();
            tablePermissionRecord.TableGuid = this.TableId;
            tablePermissionRecord.OrgId = organizationId;
            tablePermissionRecord.UserId = userId;
            tablePermissionRecord.RoleActivityId = Guid.Empty;
            tablePermissionRecord.ProcessRole = ProcessRole.NA;
            tablePermissionRecord.PermissionAccess = permissionAccess;
            tablePermissionRecord.PublicMode = false;
            tablePermissionRecord.CascadeType = SelleZo.Sequence.Security.CascadeType.ThisTable;
            tablePermissionRecord.IsEntireOrganization = isEntireOrganization;
            try
            {
                AuthenticationService.AddTablePermission(tablePermissionRecord);
            }
            catch (Exception ex)
            {
                permissionSaveFailed = true;
                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Changes only the access level and subgroup flag on a freshly fetched record. On success,
        /// a startup script sends the browser back one history step.
        /// </summary>
        protected void UpdateTablePermissionRecord(TablePermissionAccess permissionAccess, bool isEntireOrganization)
        {
            var tablePermission = TablePermission;
            tablePermission.PermissionAccess = permissionAccess;
            tablePermission.IsEntireOrganization = isEntireOrganization;

            try
            {
                AuthenticationService.UpdateTablePermission(tablePermission);
                ScriptManager.RegisterStartupScript(this, typeof(Page), "AddAndCloseTheWindow", "window.history.back();\n", true);
            }
            catch (Exception ex)
            {
                permissionSaveFailed = true;
                this.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        protected void DisplayUsersAndProcessListControl(bool status)
        {
            // Looks up "sourceRadListBox", which is spelled differently from the
            // "SourceRadListBox" lookups elsewhere in this file.
            var usersAndProcessListControl = WizardForm.WizardPages[0].FindControl<RadListBox>("sourceRadListBox");
            usersAndProcessListControl.Visible = status;
        }

        /// <summary>
        /// true shows the organization tree with its add-group button; false shows the search box
        /// and add-user button instead.
        /// </summary>
        protected void DisplayGroupsControl(bool status)
        {
            var obsTree = WizardForm.WizardPages[0].FindControl<ObsTree>("obsTree");

            var searchBox = WizardForm.WizardPages[0].FindControl<TextBox>("SearchTextBoxVisible");
            searchBox.Visible = !status;

            obsTree.Visible = status;
            obsTree.FindControl("addGroupButton").Visible = status;
            obsTree.FindControl("addUserButton").Visible = !status;
        }

        /// <summary>
        /// Ignores the paging items, an empty selection and ids already in the destination list.
        /// Otherwise it appends the selected person with type "Users".
        /// </summary>
        protected void OnAddItem(object sender, EventArgs e)
        {
            var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
            var sourceRadlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("SourceRadlistbox");

            if (sourceRadlistbox.SelectedValue == "-99")
            {
                return;
            }
            if (sourceRadlistbox.SelectedValue == "+99")
            {
                return;
            }
            if (sourceRadlistbox.SelectedIndex == -1)
            {
                return;
            }

            var destinagtionitems = destinationradlistbox.Items.ToList()
                                            .Select(i => new EntitySelectedForPermission { Name = i.Text, Id = i.Value })
                                            .ToList();
            if (destinagtionitems.Count > 0)
            {
                if (destinagtionitems.Where(i => i.Id.CompareTo(sourceRadlistbox.SelectedItem.Value) == 0)
                        .Select(ii => ii)
                        .FirstOrDefault() != null)
                    return;
            }

            PermissionList.Add(new EntitySelectedForPermission
            {
                Id = sourceRadlistbox.SelectedItem.Value,
                Name = sourceRadlistbox.SelectedItem.Text,
                Type = "Users"
            });

            destinationradlistbox.DataSource = PermissionList;
            destinationradlistbox.DataBind();
        }

        /// <summary>
        /// Cancels the list box's own transfer so that PermissionList stays the only source for the
        /// destination box. A move out of the source list box either pages, for the sentinel
        /// values, or adds the first moved item. Any other move removes an entry.
        /// </summary>
        protected void OnSourceRadListBoxTransferring(object sender, RadListBoxTransferringEventArgs e)
        {
            e.Cancel = true;
            var destinationradlistbox = WizardForm.WizardPages[0].FindControl<RadListBox>("Destinationradlistbox");
            if (e.DestinationListBox.ID != ((RadListBox)sender).ID)
            {
                if (e.Items[0].Value == "-99")
                {
                    // "-99" is the forward link added after a full page.
                    CurrentPageNumber++;
                    RefreshAvailableEmployees();
                    return;
                }
                else if (e.Items[0].Value == "+99")
                {
                    CurrentPageNumber--;
                    RefreshAvailableEmployees();
                    return;
                }

                var destinagtionitems = destinationradlistbox.Items.ToList()
                                                .Select(i => new EntitySelectedForPermission { Name = i.Text, Id = i.Value })
                                                .ToList();
                if (destinagtionitems.Count > 0)
                {
                    if (destinagtionitems.Where(i => i.Id.CompareTo(e.Items[0].Value) == 0)
                            .Select(ii => ii)
                            .FirstOrDefault() != null)
                        return;
                }

                var entityTypeDropdown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
                var name = entityTypeDropdown.SelectedItem.Text;
                // The type is the entity drop-down text, so it matches the save switch only when
                // that text is "Users" or "Group".
                PermissionList.Add(new EntitySelectedForPermission { Id = e.Items[0].Value, Name = e.Items[0].Text, Type = name });
            }
            else
            {
                // Works by index because the destination items mirror PermissionList order.
                PermissionList.RemoveAt(e.Items[0].Index);
            }

            destinationradlistbox.DataSource = PermissionList;
            destinationradlistbox.DataBind();

        }
        /// <summary>
        /// A search only reloads people, starting again from the first page; for "Groups" and other
        /// types it does nothing.
        /// </summary>
        protected void OnSearchClick(object sender, EventArgs e)
        {
            var entityTypeDropdown = WizardForm.WizardPages[0].FindControl<DropDownList>("EntityTypeDropDown");
            switch (entityTypeDropdown.SelectedItem.Text)
            {
                case "Users":
                    CurrentPageNumber = 0;
                    RefreshAvailableEmployees();
                    break;
                case "Groups":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same redirect as ReturnToPreviousePage; OnApplyAndAddNext calls this one.
        /// </summary>
        protected void ReturnToPreviusePage(object sender, EventArgs e)
        {
            Response.Redirect(string.Format("TablePermissions.aspx{0}", Request.Url.Query), false);
        }
    }
}
