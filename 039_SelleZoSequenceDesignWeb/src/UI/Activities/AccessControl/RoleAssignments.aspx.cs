/*
 * Edits the group, user, group-expression and user-expression assignments of one role on a sharing
 * activity. The role's internal id comes from the "RoleId" request value; on the first request it
 * is resolved to the role's Guid and name, which are kept in view state for postbacks. The editor
 * control asks for data per tab through NeedDataSource and for tab captions through TabsPreRender,
 * and both read the activity as currently loaded. On OK the editor is validated and AcceptChanges
 * replaces all of this role's assignments in an edit context. After that the browser window
 * closes.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.ActivityModel;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using ActivityPage = SelleZo.Sequence.Design.Web.UI.ActivityPage;
using WizardTemplatedPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage;

namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
    public partial class RoleAssignments : ActivityPage
    {
        #region Properties

        protected int RoleInternalId
        {
            // Reads the request on every call rather than view state; a missing or non-numeric
            // value gives 0.
            get
            {
                var roleId = 0;
                Int32.TryParse(Request["RoleId"], out roleId);
                return roleId;
            }
            set { ViewState["RoleId"] = value; }
        }

        protected Guid RoleId
        {
            // Guid.Empty until OnLoad has found the role on the first request.
            get { return (Guid) (ViewState["RoleId"] ?? Guid.Empty); }
            set { ViewState["RoleId"] = value; }
        }

        protected string RoleName
        {
            get { return (string) ViewState["RoleName"]; }
            set { ViewState["RoleName"] = value; }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The role lookup runs only on the first request, because name and id then live in
            // view state.
            if (!IsPostBack)
            {
                using (var roleManager = this.GetService<IAccessControlService>().GetWorkflowRoleManager())
                {
                    var roleId = RoleInternalId;
                    // If no role has this internal id, RoleName stays null and RoleId stays
                    // Guid.Empty.
                    var role = roleManager.Roles[roleId];
                    if (role != null)
                    {
                        RoleName = role.Name;
                        RoleId = role.Id;
                    }
                }
            }

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var roleAssignmentsEditor = RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl");
            // The editor's change flag drives both the "*" suffix and the client-side marker
            // below.
            var hasChanges = roleAssignmentsEditor.HasChanges;
            // The inner assignment sets the editor page title without the star, and the window
            // title gets "*" when there are unsaved changes. For example, tab 1 with role
            // "Reviewers" and changes pending gives "Select Users - Reviewers*". Tab indexes other
            // than 0 to 3 leave both titles unchanged.
            switch (roleAssignmentsEditor.SelectedTabIndex)
            {
                case 0:
                    Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select Groups - {0}", RoleName),hasChanges ? "*" : String.Empty);
                    break;
                case 1:
                    Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select Users - {0}", RoleName), hasChanges ? "*" : String.Empty);
                    break;
                case 2:
                    Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select Group Expressions - {0}", RoleName), hasChanges ? "*" : String.Empty);
                    break;
                case 3:
                    Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select User Expressions - {0}", RoleName), hasChanges ? "*" : String.Empty);
                    break;
            }
            MarkChangesTookPlace(hasChanges);
            ScriptManager.RegisterClientScriptInclude(this, GetType(), "RoleAssignmentPagejs",
                                                      UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Security/RoleAssignmentPage.js"));
        }

        protected void MarkChangesTookPlace(Boolean hasChanges)
        {
            // bool.ToString yields "True" or "False", so it is lower-cased to form a valid
            // JavaScript literal.
            ScriptManager.RegisterStartupScript(Page,Page.GetType(), "ChangesTookPlace", "MarkChangesTookPlace(" + hasChanges.ToString().ToLowerInvariant() + ");", true);
        }

        protected void OkButton_Click(Object sender, EventArgs e)
        {
            RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl").Validate();

            // IsValid reflects the editor validation run just above together with any other page
            // validators.
            if (IsValid)
            {
                try
                {
                    AcceptChanges();
                    ScriptManager.RegisterStartupScript(this, GetType(), "OK", "window.returnValue= true; window.close();", true);
                }
                catch (Exception ex)
                {
                    // The client flag is cleared so the dialog stays open and the error is shown
                    // instead of closing.
                    ScriptManager.RegisterStartupScript(this, GetType(), "Error", "saved = false;", true);
                    GetService<IUIService>().ShowError(ex);
                }
            }
        }
        /// <summary>
        /// Replaces every assignment of this role instead of merging. The editor rows that are
        /// neither Deleted nor Detached are re-added after the role's existing assignments are
        /// cleared. The editor accepts its changes only after a successful submit, so a failed
        /// submit keeps the pending edits.
        /// </summary>
        private void AcceptChanges()
        {
            var userRoleAssgnmentsEditor = RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl");
            // This query is deferred and is enumerated only in the loop below, over the editor's
            // rows and not over the activity.
            var data = userRoleAssgnmentsEditor.GetRoleAssignments().Where(ra => ra.State != RoleAssignmentDataState.Deleted && ra.State != RoleAssignmentDataState.Detached);
            using (var editCtx = this.GetService<IWorkflowDesignService>().RequestEditContext(Activity))
            {
                var sharingActivity = (SharingActivity)editCtx.RootWorkflowElement;
                // Clearing first means rows removed in the editor simply are not re-added.
                sharingActivity.RoleAssignments.ClearByRoleId(RoleId);
                foreach (var item in data)
                {
                    sharingActivity.RoleAssignments.Add(item.ToRoleAssignmentElement(RoleId, this));
                }

                // Only the workflow definition is submitted.
                editCtx.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
                userRoleAssgnmentsEditor.AcceptChanges();
            }
        }

        protected void RoleAssignmentsEditorControl_NeedDataSource(Object sender, RoleAssignmentsNeedDataSourceEventArgs args)
        {
            RoleAssignmentDataCollection dataSource = null;
            var sharingActivity = (SharingActivity) Activity;

            // Data is supplied only to senders that are data-bound controls; any other sender is
            // ignored.
            var boundControl = sender as System.Web.UI.WebControls.BaseDataBoundControl;
            if (boundControl != null)
            {
                switch (args.DataSourceType)
                {
                    case RoleAssignmentsDataSourceType.Group:
                        // Each tab filters the activity's assignments to this role and to one
                        // kind. An unknown source type leaves the data source null.
                        dataSource = new RoleAssignmentDataCollection(sharingActivity.RoleAssignments.Where(ra => ra.RoleId == RoleId && ra.GroupId.HasValue), RoleInternalId, this);
                        break;
                    case RoleAssignmentsDataSourceType.User:
                        dataSource = new RoleAssignmentDataCollection(sharingActivity.RoleAssignments.Where(ra => ra.RoleId == RoleId && ra.UserId.HasValue), RoleInternalId, this);
                        break;
                    case RoleAssignmentsDataSourceType.GroupExpression:
                        // Expression rows are sorted by their text so the list order is stable.
                        dataSource = new RoleAssignmentDataCollection(sharingActivity.RoleAssignments.Where(ra => ra.RoleId == RoleId && ra.GroupExpression != null).OrderBy(ra => ra.GroupExpression.ToString()), RoleInternalId, this);
                        break;
                    case RoleAssignmentsDataSourceType.UserExpression:
                        dataSource = new RoleAssignmentDataCollection(sharingActivity.RoleAssignments.Where(ra => ra.RoleId == RoleId && ra.UserExpression != null).OrderBy(ra => ra.UserExpression.ToString()), RoleInternalId, this);
                        break;
                }

                boundControl.DataSource = dataSource;
            }
        }

        protected void RoleAssignmentsEditorControl_TabsPreRender(Object sender, TabsPreRenderEventArgs args)
        {
            var sharingActivity = (SharingActivity) Activity;
            // Captions show per-kind counts for this role, for example "Groups (3)". They are read
            // from the activity as loaded, not from the editor's unsaved rows.
            args.GroupsTab.Text = string.Format("Groups ({0})", sharingActivity.RoleAssignments.Count(ra => ra.GroupId.HasValue && ra.RoleId == RoleId));
            args.UsersTab.Text = string.Format("Users ({0})", sharingActivity.RoleAssignments.Count(ra => ra.UserId.HasValue && ra.RoleId == RoleId));
            args.GroupExpressionsTab.Text = string.Format("Group Expressions ({0})", sharingActivity.RoleAssignments.Count(ra => ra.GroupExpression != null && ra.RoleId == RoleId));
            args.UserExpressionsTab.Text = string.Format("User Expressions ({0})", sharingActivity.RoleAssignments.Count(ra => ra.UserExpression != null && ra.RoleId == RoleId));
        }

        protected void RoleAssignmentsEditorControl_RetrieveRuntime(Object sender, RetrieveExpressionArgumentsEventArgs args)
        {
            // Expressions in the editor are evaluated with the current activity as their runtime
            // argument.
            args.RuntimeArguments = new object[] { Activity };
        }
    }
}
