/*
 * Edits one access-control role: its name, its description and, for one component, which actions
 * are allowed or denied. Each render groups the component's actions by category into a nested
 * list, and every action gets a three-way rule choice seeded from AllowedActions and
 * DeniedActions. The HasChanges hidden field marks that the user changed a rule. While it reads
 * "1", SaveChanges reads the choices back into view state and clears it. Both action getters and
 * OnPreRender call SaveChanges first, so pending edits are captured before anything is read or
 * rebound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public partial class AccessControlRole : UserControl
    {

        #region Private Fields

        /// <summary>
        /// Request-scoped cache for the RoleManager property. It is not kept in view state, so it
        /// is fetched again on each request.
        /// </summary>
        private RoleManager manager = null;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// ModuleId and ComponentName are not kept in view state. The host must set both on every
        /// request before PreRender or validation runs.
        /// </summary>
        public Guid ModuleId { get; set; }

        public string ComponentName { get; set; }

        /// <summary>
        /// Kept in view state across postbacks, and Guid.Empty until set. The uniqueness check uses
        /// it to skip this role.
        /// </summary>
        public Guid RoleId
        {
            get
            {
                return ViewState.Get<Guid>("RoleId", Guid.Empty);
            }
            set
            {
                ViewState.Set<Guid>("RoleId", value);
            }
        }

        private RoleManager RoleManager
        {
            get 
            {
                if (manager == null)
                {
                    manager = WorkflowElementHelper.Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId);
                }

                return manager;
            }
        }


        /// <summary>
        /// Reading first harvests pending edits through SaveChanges. It then stores an empty list
        /// when none exists, so callers never get null.
        /// </summary>
        public List<Int32> AllowedActions
        {
            get
            {
                SaveChanges();

                if (ViewState.Get<List<int>>("AllowedActions") == null)
                {
                    ViewState.Set<List<int>>("AllowedActions", new List<Int32>());
                }

                return ViewState.Get<List<Int32>>("AllowedActions");
            }
            set
            {
                ViewState.Set<List<int>>("AllowedActions", value);
            }
        }

        public List<Int32> DeniedActions
        {
            get
            {
                SaveChanges();

                if (ViewState.Get<List<int>>("DeniedActions") == null)
                {
                    ViewState.Set<List<int>>("DeniedActions", new List<Int32>());
                }

                return ViewState.Get<List<Int32>>("DeniedActions");
            }
            set
            {
                ViewState.Set<List<int>>("DeniedActions", value);
            }
        }

        /// <summary>
        /// Runs only when the client set the flag. Each item's hidden ActionValue is parsed, and a
        /// non-number becomes 0; the value is kept only if the component has an action with it.
        /// Rule "1" adds it to allowed, "2" to denied, anything else to neither. For example,
        /// hidden 5 with rule 2 gives DeniedActions [5].
        /// </summary>
        public void SaveChanges()
        {
            if (HasChanges.Value == "1")
            {
                // Cleared before harvesting, so later calls in the same request, such as from the
                // action getters, do not read the items again.
                HasChanges.Value = "0";

                AuthorizedActionCollection componentActions = RoleManager.Components[this.ComponentName].Actions;

                List<Int32> allowedActions = new List<Int32>();
                List<Int32> deniedActions = new List<Int32>();

                // Outside a postback the items hold no user choices, so the flag is cleared and
                // the stored lists stay as they were.
                if (IsPostBack == true)
                {
                    foreach (ListViewDataItem item in PermissionsList.Items)
                    {
                        ListView actionsList = ((ListView)item.FindControl("ActionsList"));

                        foreach (ListViewDataItem actionItem in actionsList.Items)
                        {
                            int actionValue;
                            int.TryParse(((HiddenField)actionItem.FindControl("ActionValue")).Value, out actionValue);

                            var selectedAction = componentActions.FirstOrDefault(a => a.Value == actionValue);

                            if (selectedAction != null)
                            {
                                string ruleValue = ((RadioButtonList)actionItem.FindControl("Rules")).SelectedValue;

                                if (ruleValue == "1")
                                {
                                    allowedActions.Add(selectedAction.Value);
                                }
                                else if (ruleValue == "2")
                                {
                                    deniedActions.Add(selectedAction.Value);
                                }
                            }
                        }
                    }

                    this.DeniedActions = deniedActions;
                    this.AllowedActions = allowedActions;
                }
            }
        }

        public String Name
        {
            get
            {
                return NameTextBox.Text;
            }
            set
            {
                NameTextBox.Text = value;
            }
        }

        public String Description
        {
            get
            {
                return DescriptionTextBox.Text;
            }
            set
            {
                DescriptionTextBox.Text = value;
            }
        }

        #endregion Properties

        #region Overrides

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.RegisterControlOnClient(HasChanges);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        #endregion Overrides

        #region Event Handlers

        /// <summary>
        /// Each outer item is one category name. Its nested list is bound to that category's
        /// actions, which raises OnActionsListItemDataBound for each one.
        /// </summary>
        protected void OnPermissionsListItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                Label categoryLebel = (Label)e.Item.FindControl("Category");

                var dataItem = e.Item.DataItem;

                categoryLebel.Text = (string)dataItem;

                ListView actionsList = ((ListView)e.Item.FindControl("ActionsList"));

                AuthorizedActionCollection componentActions = RoleManager.Components[this.ComponentName].Actions;

                actionsList.DataSource = componentActions.Where(a => a.Category == dataItem.ToString());
                actionsList.DataBind();

            }
        }

        protected void OnActionsListItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                System.Web.UI.WebControls.Label action = (System.Web.UI.WebControls.Label)e.Item.FindControl("Action");

                AuthorizedAction dataItem = (AuthorizedAction)e.Item.DataItem;

                action.Text = dataItem.DisplayName;

                ((Image)e.Item.FindControl("DetailsIcon")).ToolTip = dataItem.Description;

                ((HiddenField)e.Item.FindControl("ActionValue")).Value = dataItem.Value.ToString();

                var rules = ((RadioButtonList)e.Item.FindControl("Rules"));

                // The choice starts at neither, then allow is checked, then deny. Deny is checked
                // last, so an action found in both lists shows as denied.
                rules.SelectedValue = "0";

                if (this.AllowedActions != null && this.AllowedActions.Any(w => w == dataItem.Value))
                {
                    rules.SelectedValue = "1";
                }
                if (this.DeniedActions != null && this.DeniedActions.Any(w => w == dataItem.Value))
                {
                    rules.SelectedValue = "2";
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Captures edits from the previous request's items before DataBind replaces them.
            SaveChanges();

            AuthorizedActionCollection componentActions = RoleManager.Components[this.ComponentName].Actions;

            PermissionsList.DataSource = componentActions.Select(a => a.Category).Distinct().OrderBy(a => a);
            PermissionsList.DataBind();

            HasChanges.Value = "0";
        }

        protected void OnNameUniqueServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            // Fails when another role already has this name, ignoring case. The role with this
            // RoleId is skipped, so keeping a role's own name passes, while an existing "Admin"
            // blocks "admin" for a different role.
            args.IsValid = !RoleManager.Roles.Any(r => r.Id != this.RoleId && string.Equals(r.Name, args.Value, StringComparison.OrdinalIgnoreCase));
        }
        #endregion Event Handlers

    }
}
