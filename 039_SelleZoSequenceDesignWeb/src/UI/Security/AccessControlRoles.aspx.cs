/*
 * Lists an administration module's security roles in a grid, showing the permitted and denied
 * actions each role has for one component. The module and the component come from the query
 * string, and all role reads go through a lazily created, cached role manager. Each request binds
 * the grid in OnPreRender, so it runs after postback events: a delete or duplicate made through a
 * second role manager shows up in the same response. The same configuration flag that hides the
 * export button also cancels the grid's own export commands.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Design.Security.AccessControl;
    using SelleZo.Sequence.Design.Web.UI.Administration;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.Web.Security;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Configuration;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web;
    using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
    using SelleZo.Sequence.Utility;

    public partial class AccessControlRoles : AdministrationPage
    {
        private const string DeleteColumn = "Delete";
        private const string EditColumn = "Edit";
        private const string DuplicateColumn = "Duplicate";
        private RoleManager manager;

        /// <summary>
        /// Parsed from the query string on every access and never cached. OnPreRender compares the
        /// result with Guid.Empty to decide whether to show the title.
        /// </summary>
        protected virtual Guid ModuleId
        {
            get
            {
                Guid moduleId;
                GuidUtil.TryParse(this.Request.QueryString["ModuleId"], out moduleId);
                return moduleId;
            }
        }

        protected virtual string ComponentName => this.Request.QueryString["ComponentName"];
        /// <summary>
        /// The resource key is a fixed prefix followed by the module id in "N" format, which is 32
        /// hex digits without dashes, upper-cased. Each module therefore has its own title string.
        /// </summary>
        protected virtual string TitleTable => RsTableNames.ResourceManager.GetString("SecuriryRoles" + this.ModuleId.ToString("N").ToUpper());

        private bool IsTableExportAllowed
        {
            get
            {
                // Export is allowed when the setting is missing. When the setting is present but
                // not a valid boolean, bool.TryParse sets retVal to false, so export is turned
                // off.
                bool retVal = true;

                string allowExportSetting = ConfigurationManager.AppSettings["SelleZo.Sequence.Administration.Tables.AllowExport"];
                if (allowExportSetting != null)
                {
                    bool.TryParse(allowExportSetting, out retVal);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Created on first use and then reused for every read in this request. Methods that change
        /// roles ask the service for a separate manager, passing the extra true argument.
        /// </summary>
        private RoleManager Manager => this.manager ?? (this.manager = this.Engine.GetService<IAccessControlService>().GetRoleManager(this.ModuleId));

        private RadioButtonList ExportOptions => this.ExportWizardForm.ActivePage.FindControl<RadioButtonList>("ExportOptions");

        protected override void InitializeCulture()
        {
            this.Page.Culture = "en-GB";
            this.Page.UICulture = "en-GB";
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The values "0" and "1" are what OnExportButtonClick tests. "1" exports every page,
            // "0" exports only the current page, and "1" is selected by default.
            this.ExportOptions.Items.Add(new ListItem(RsText.All, "1"));
            this.ExportOptions.Items.Add(new ListItem(RsText.CurrentPage, "0"));
            this.ExportOptions.Items[0].Selected = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Event handlers do not persist between requests, so this handler is attached again on
            // every load.
            this.RolesTableGridView.ItemCommand += this.OnRolesTableGridViewItemCommand;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // OrderBy(!IsSystem) puts system roles first, because false sorts before true. Within
            // each group, roles are ordered by name.
            this.RolesTableGridView.DataSource = this.GetRoles().OrderBy(s => !s.IsSystem).ThenBy(r => r.Name);
            this.RolesTableGridView.DataBind();

            if (this.ModuleId != Guid.Empty)
            {
                this.tableNameLabel.Text = TitleTable;
            }

            this.addButton.Text = RsText.AddSecurityRole;
            this.addButton.NavigateUrl = string.Format("{0}?IsNew=1&moduleId={1}&ComponentName={2}", "AddAccessControlRole.aspx", this.ModuleId, AntiXss.UrlEncode(this.ComponentName ?? string.Empty));

            this.RegisterControlOnClient(this.RolesTableGridView);

            this.SetExport();

            base.OnPreRender(e);

            SetScripts();
            SetHtmlDirection();
        }
        private void SetHtmlDirection()
        {
            // The current user's Ltr flag picks the text direction. That direction is applied to
            // the grid table, its filter menu and the html element.
            string direction = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            this.RolesTableGridView.MasterTableView.Attributes.Add("dir", direction);
            this.RolesTableGridView.FilterMenu.Attributes.Add("dir", direction);
            this.HtmlTag.Attributes.Add("dir", direction);
        }

        private void SetExport()
        {
            if (this.IsTableExportAllowed)
            {
                this.ExportImage.Visible = true;
                this.ExportImage.ToolTip = RsButtons.Export;
                this.ExportWizardForm.ActivePage.FindControl<System.Web.UI.WebControls.Button>("Export").Text = RsButtons.Export;
                this.ExportWizardForm.ActivePage.FindControl<System.Web.UI.WebControls.Button>("Cancel").Text = RsButtons.Cancel;
                this.ExportWizardForm.ActivePage.Title = DesignRs.ExportSettings;
            }
            else
            {
                this.ExportImage.Visible = false;
            }
        }

        /// <summary>
        /// Sets up the buttons for each data row. System roles only get the duplicate tooltip, with
        /// edit and delete hidden, and the method returns early. Other roles get an edit link and a
        /// delete confirmation.
        /// </summary>
        protected void OnLookUpTableGridViewItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                GridDataItem item = (GridDataItem)e.Item;
                RoleItem roleItem = item.DataItem as RoleItem;

                if (roleItem != null)
                {
                    item[DuplicateColumn].ToolTip = RsButtons.Duplicate;

                    if (roleItem.IsSystem)
                    {
                        ImageButton deleteButton = item[DeleteColumn].Controls[0] as ImageButton;
                        if (deleteButton != null)
                        {
                            deleteButton.Visible = false;
                        }

                        ImageButton editButton = item[EditColumn].Controls[0] as ImageButton;
                        if (editButton != null)
                        {
                            editButton.Visible = false;
                        }

                        return;
                    }

                    item[EditColumn].ToolTip = RsButtons.Edit;
                    string editUrl = string.Format("{0}?moduleId={1}&ComponentName={2}&{3}", "UpdateAccessControlRole.aspx", this.ModuleId, AntiXss.UrlEncode(this.ComponentName ?? string.Empty), this.CreateQueryStringIds(item));
                    ((ImageButton)item[EditColumn].Controls[0]).OnClientClick = string.Format("window.open(\"{0}\",\"_self\"); return false;", HttpUtility.JavaScriptStringEncode(editUrl));

                    ImageButton deleteButton2 = item[DeleteColumn].Controls[0] as ImageButton;
                    deleteButton2.ToolTip = RsButtons.Delete;

                    if (deleteButton2 != null)
                    {
                        string name = roleItem.Name;
                        Guid roleId = roleItem.UniqueId;
                        int relatedRolesCount = this.GetCountWorkflowRelatedRole(roleId);
                        // The resource format is looked up per module, like TitleTable. It is
                        // filled with the role name as {0} and the related-role count as {1}, then
                        // encoded so it fits inside the single-quoted confirm() call.
                        string format = RsAlerts.ResourceManager.GetString("ApproveDeleteSecuriryRole" + this.ModuleId.ToString("N").ToUpper());
                        deleteButton2.OnClientClick = "return confirm('" + HttpUtility.JavaScriptStringEncode(string.Format(format, name, relatedRolesCount)) + "');";
                    }
                }
            }
        }

        protected void OnExportButtonClick(object sender, EventArgs e)
        {
            // "0" (current page) keeps paging on and "1" (all) ignores it. The edit, delete and
            // duplicate columns are hidden so that only role data goes into the CSV.
            this.RolesTableGridView.ExportSettings.IgnorePaging = this.ExportOptions.SelectedValue == "0" ? false : true;
            this.RolesTableGridView.ExportSettings.FileName = "AccessControlRoles";

            this.RolesTableGridView.MasterTableView.AllowPaging = this.ExportOptions.SelectedValue == "0" ? true : false;
            this.RolesTableGridView.MasterTableView.GetColumn(EditColumn).Visible = false;
            this.RolesTableGridView.MasterTableView.GetColumn(DeleteColumn).Visible = false;
            this.RolesTableGridView.MasterTableView.GetColumn(DuplicateColumn).Visible = false;
            this.RolesTableGridView.MasterTableView.ExportToCSV();
        }

        /// <summary>
        /// Copies a role. It adds a new role under a free "(copy)" name and commits it, then copies
        /// only this component's rules: each allowed action becomes Permit and each denied action
        /// becomes Deny. The second AcceptChanges commits those rules. Any exception is shown to
        /// the user as an error instead of being thrown.
        /// </summary>
        protected void OnLookUpTableGridViewItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == DuplicateColumn)
            {
                try
                {
                    Guid roleId = (Guid)((GridDataItem)e.Item).GetDataKeyValue("UniqueId");
                    Role role = this.Manager.Roles.FirstOrDefault(r => r.Id == roleId);
                    if (role != null)
                    {
                        string roleName = this.GetDuplicateRoleName(role.Name);

                        var roleManager = this.Engine.GetService<IAccessControlService>().GetRoleManager(this.ModuleId, true);

                        Role duplicatedRole = roleManager.Roles.Add(roleName, String.Empty);
                        roleManager.AcceptChanges();

                        AuthorizedComponentRule ruleSetSource = role.RuleSet[this.ComponentName];
                        AuthorizedComponentRule ruleSetDestination = duplicatedRole.RuleSet[this.ComponentName];

                        AuthorizedActionCollection allowedActions = ruleSetSource.AllowedActions;
                        AuthorizedActionCollection deniedActions = ruleSetSource.DeniedActions;

                        foreach (var allowedAction in allowedActions)
                        {
                            ruleSetDestination[allowedAction.Name] = AuthorizedActionAccessType.Permit;
                        }

                        foreach (var deniedAction in deniedActions)
                        {
                            ruleSetDestination[deniedAction.Name] = AuthorizedActionAccessType.Deny;
                        }

                        roleManager.AcceptChanges();

                        ((IUIService)this.Page).ShowMessage(string.Format("The Security Role was successfully duplicated: \"{0}\"", roleName));
                    }
                }
                catch (Exception ex)
                {
                    ((IUIService)this.Page).ShowError(ex, "Cannot duplicate the Secuirty Role");
                }
            }
        }

        protected void OnLookUpTableGridViewDeleteCommand(object sender, GridCommandEventArgs e)
        {
            Guid roleId = (Guid)((GridDataItem)e.Item).GetDataKeyValue("UniqueId");
            // Paging values are read before the delete and rebind. They describe the page as the
            // user last saw it.
            int currentIndex = this.RolesTableGridView.MasterTableView.CurrentPageIndex;
            int itemsCount = this.RolesTableGridView.MasterTableView.Items.Count;
            int pageCount = this.RolesTableGridView.MasterTableView.PageCount;

            Role role = this.Manager.Roles.FirstOrDefault(r => r.Id == roleId);
            if (role != null)
            {
                var roleManager = this.Engine.GetService<IAccessControlService>().GetRoleManager(this.ModuleId, true);

                roleManager.Roles.Delete(role.Name);
                roleManager.AcceptChanges();
            }

            // Deleting the only row on the last page would leave that page empty, so the grid
            // steps back one page. For example, with 3 pages, index 2 and 1 item, the index
            // becomes 1. The first page is never stepped back from.
            if (currentIndex != 0 && currentIndex == pageCount - 1 && itemsCount == 1)
            {
                this.RolesTableGridView.MasterTableView.CurrentPageIndex--;
            }

            this.RolesTableGridView.Rebind();
        }

        /// <summary>
        /// When export is turned off, this cancels the grid's built-in export commands. Export
        /// therefore cannot run through the grid even though the export image is hidden.
        /// </summary>
        private void OnRolesTableGridViewItemCommand(object sender, GridCommandEventArgs e)
        {
            if (!this.IsTableExportAllowed)
            {
                if (e.CommandName == "ExportToWord" || e.CommandName == "ExportToPdf" || e.CommandName == "ExportToCsv" || e.CommandName == "ExportToExcel")
                {
                    e.Canceled = true;
                }
            }
        }

        private int GetCountWorkflowRelatedRole(Guid roleId)
        {
            return 0;
        }

        /// <summary>
        /// Builds one "key=value" pair for each data key of the grid, URL-encoded and joined with
        /// "&amp;". With the single key UniqueId, the result is "UniqueId=&lt;encoded id&gt;".
        /// </summary>
        private string CreateQueryStringIds(GridDataItem item)
        {
            var result = new List<string>();

            foreach (var key in RolesTableGridView.MasterTableView.DataKeyNames)
            {
                result.Add(string.Format("{0}={1}", key, AntiXss.UrlEncode(item.GetDataKeyValue(key).ToString())));
            }

            return string.Join("&", result.ToArray());
        }

        /// <summary>
        /// Finds the next free copy name from the existing "(copy" roles. Each of their names loses
        /// its last character, and the text after the last "y" is parsed as a number, giving 0 when
        /// it is not a number. For "Admin": no copies gives "Admin (copy)", only "Admin (copy)"
        /// gives "Admin (copy1)", and "Admin (copy)" plus "Admin (copy2)" gives "Admin (copy3)".
        /// </summary>
        private string GetDuplicateRoleName(string roleName)
        {
            int maxRoleNameDuplicateNumber = -1;

            var roles = Manager.Roles.Where(c => c.Name.StartsWith(roleName + " (copy"));

            if (roles.Count() > 0)
            {
                maxRoleNameDuplicateNumber = roles.Select(r => {
                    string roleNameWithoutClosingParenthesis = r.Name.Remove(r.Name.Length - 1);
                    int indexOfY = r.Name.LastIndexOf("y");
                    int number;

                    if (int.TryParse(roleNameWithoutClosingParenthesis.Substring(indexOfY + 1), out number))
                    {
                        return number;
                    }

                    return 0;
                }).Max();
            }

            // -1 means no copy exists yet, so the name gets no number.
            return string.Format("{0} (copy{1})", roleName, maxRoleNameDuplicateNumber == -1 ? string.Empty : (maxRoleNameDuplicateNumber + 1).ToString());
        }

        /// <summary>
        /// Turns each role's rule for this component into a row for the grid. The allowed and
        /// denied actions are shown as the collections' ToString text.
        /// </summary>
        private List<RoleItem> GetRoles()
        {
            var roles = new List<RoleItem>();

            foreach (var role in Manager.Roles)
            {
                AuthorizedComponentRule rule = role.RuleSet[this.ComponentName];

                var roleItem = new RoleItem(role.Id);
                roleItem.Name = role.Name;
                roleItem.Allowed = rule.AllowedActions.ToString();
                roleItem.Denied = rule.DeniedActions.ToString();
                roleItem.IsSystem = role.IsSystem;

                roles.Add(roleItem);
            }

            return roles;
        }

        /// <summary>
        /// A row object for the grid. UniqueId is read-only and is the data key that the delete,
        /// duplicate and edit-link code reads back through GetDataKeyValue.
        /// </summary>
        private class RoleItem
        {
            private Guid uniqueId;

            public RoleItem(Guid id)
            {
                this.uniqueId = id;
            }

            public Guid UniqueId
            {
                get { return this.uniqueId; }
            }

            public string Name { get; set; }
            public string Allowed { get; set; }
            public string Denied { get; set; }
            public bool IsSystem { get; set; }
        }
        private void SetScripts()
        {
            // The include is registered under a fixed key, so it is added to the page only once.
            // Its URL is passed through GetFingerprint.
            Page.ClientScript.RegisterClientScriptInclude("jsjqueryjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jQuery/jquery.min.js"));
        }
    }
}
