/*
 * Edits one access-control role's name, description and per-action permissions for a single
 * component of a module. The chosen permissions live in view state as two lists of action values,
 * allowed and denied. The HasChanges hidden field tells SaveChanges whether to rebuild those lists
 * from the posted radio buttons. OnPreRender saves posted choices first, then rebinds a category
 * list whose rows bind their own action lists and restore each radio selection from the stored
 * lists.
 */
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Auditing;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Studio.BaseControls;

namespace SelleZo.Sequence.Studio.Tables
{
    /// <summary>
    /// Role control
    /// </summary>
    public partial class AccessControlRole : AdministrationControl
    {
        /// <summary>
        /// Not kept in view state, so the host must assign it on every request before PreRender or
        /// any list getter runs.
        /// </summary>
        public Guid ModuleId { get; set; }

        public string ComponentName { get; set; }

        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        /// <value>The role id.</value>
        public Guid RoleId
        {
            // Falls back to Guid.Empty when no id has been stored; the uniqueness check then
            // compares against every role whose Id differs from Guid.Empty.
            get { return ViewState.Get<Guid>("RoleId", Guid.Empty); }
            set { ViewState.Set("RoleId", value); }
        }

        public List<int> AllowedActions
        {
            get
            {
                // Calling SaveChanges first means a read during a postback sees the user's posted
                // choices rather than the lists from the previous render.
                SaveChanges();
                var list = ViewState.Get<List<int>>("AllowedActions");
                // A missing entry is replaced by an empty list, so callers get a list instead of
                // nothing when no choices were stored.
                if (list == null)
                {
                    ViewState.Set("AllowedActions", new List<int>());
                }
                return ViewState.Get<List<int>>("AllowedActions");
            }
            set
            {
                ViewState.Set("AllowedActions", value);
            }
        }

        public List<int> DeniedActions
        {
            get
            {
                SaveChanges();

                var list = ViewState.Get<List<int>>("DeniedActions");
                if (list == null)
                {
                    ViewState.Set("DeniedActions", new List<int>());
                }
                return ViewState.Get<List<int>>("DeniedActions");
            }
            set { ViewState.Set("DeniedActions", value); }
        }

        public void SaveChanges()
        {
            // Runs only when HasChanges posted back as "1"; it is reset to "0" at once, so
            // repeated calls from the list getters later in the same request return immediately.
            if (HasChanges.Value == "1")
            {
                HasChanges.Value = "0";

                var roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId);
                var actions = roleManager.Components[this.ComponentName].Actions;
                var allowedActions = new List<int>();
                var deniedActions = new List<int>();
                if (IsPostBack)
                {
                    foreach (ListViewDataItem item in this.PermissionsList.Items)
                    {
                        var l = (ListView)item.FindControl("ActionsList");
                        foreach (ListViewDataItem action in l.Items)
                        {
                            int value;
                            // An unparsable ActionValue leaves value at 0, so such a row counts
                            // only if the component has an action whose Value is 0.
                            int.TryParse(((HiddenField)action.FindControl("ActionValue")).Value, out value);
                            // Rows whose value matches no current action of the component are
                            // dropped.
                            var a1 = actions.FirstOrDefault(a => a.Value == value);
                            if (a1 != null)
                            {
                                var rules = ((RadioButtonList)action.FindControl("Rules")).SelectedValue;
                                // Rule values: "1" allows, "2" denies, and anything else, such as
                                // the "0" default, leaves the action out of both lists.
                                if (rules == "1")
                                {
                                    allowedActions.Add(a1.Value);
                                }
                                else if (rules == "2")
                                {
                                    deniedActions.Add(a1.Value);
                                }
                            }
                        }
                    }

                    // Both lists are replaced wholesale, so an action set back to "0" disappears
                    // from whichever list held it.
                    DeniedActions = deniedActions;
                    AllowedActions = allowedActions;
                }
            }
        }

        /// <summary>
        /// Gets or sets the role name.
        /// </summary>
        /// <value>The role name.</value>
        public string Name
        {
            get { return NameTextBox.Text; }
            set { NameTextBox.Text = value; }
        }

        /// <summary>
        /// Gets or sets the role description.
        /// </summary>
        /// <value>The role description.</value>
        public string Description
        {
            get { return DescriptionTextBox.Text; }
            set { DescriptionTextBox.Text = value; }
        }

        /// <summary>
        /// Called by the ASP.NET page framework to notify center controls that use composition-based implementation 
        /// to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            RegisterControlOnClient(HasChanges);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected void OnPermissionsListItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var category = (Label)e.Item.FindControl("Category");
                // Each data item is a category string from the distinct, sorted list bound in
                // OnPreRender.
                var categoryLebel = e.Item.DataItem;
                category.Text = (string)categoryLebel;

                var actionsList = (ListView)e.Item.FindControl("ActionsList");
                var roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId);
                var actions = roleManager.Components[this.ComponentName].Actions;
                // Narrows the component's actions to this row's category; with action categories
                // A, B, A the A row lists two actions.
                actionsList.DataSource = actions.Where(a => a.Category == categoryLebel.ToString());
                actionsList.DataBind();
            }
        }


        /// <summary>
        /// Actionses the list item data bound.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.ListViewItemEventArgs" /> instance containing the event data.</param>
        protected void OnActionsListItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var action = (Label)e.Item.FindControl("Action");
                var authorizedAction = (AuthorizedAction)e.Item.DataItem;
                action.Text = authorizedAction.DisplayName;

                var icon = (Image)e.Item.FindControl("DetailsIcon");
                icon.ToolTip = authorizedAction.Description;

                var actionValue = (HiddenField)e.Item.FindControl("ActionValue");
                actionValue.Value = authorizedAction.Value.ToString();

                var rules = (RadioButtonList)e.Item.FindControl("Rules");
                // Every row starts at "0" before the stored lists are applied; the denied check
                // runs last, so a value found in both lists shows as "2".
                rules.SelectedValue = "0";
                // The getter calls SaveChanges, which does nothing here because OnPreRender has
                // already cleared HasChanges.
                if (AllowedActions != null && AllowedActions.Any(w => w == authorizedAction.Value))
                {
                    rules.SelectedValue = "1";
                }
                if (DeniedActions != null && DeniedActions.Any(w => w == authorizedAction.Value))
                {
                    rules.SelectedValue = "2";
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Captures posted choices before DataBind recreates the rows; otherwise edits made
            // since the last render would be lost when rows are rebuilt from the lists.
            SaveChanges();

            var roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId);
            var actions = roleManager.Components[this.ComponentName].Actions;
            // Each category appears once and sorted, so action categories B, A, B give rows A, B.
            this.PermissionsList.DataSource = actions.Select(a => a.Category).Distinct().OrderBy(a => a);
            this.PermissionsList.DataBind();
            // Cleared so the next postback rebuilds the lists only if the field comes back as "1".
            this.HasChanges.Value = "0";   
        }

        protected void OnNameUniqueServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            var roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId);

            // Fails when any other role already has the same name ignoring case, e.g. "admins"
            // against an existing "Admins"; the role matching RoleId is excluded so keeping its
            // own name passes.
            args.IsValid = !roleManager.Roles.Any(r => r.Id != RoleId && string.Equals(r.Name, args.Value, StringComparison.OrdinalIgnoreCase));
        }
    }
}
