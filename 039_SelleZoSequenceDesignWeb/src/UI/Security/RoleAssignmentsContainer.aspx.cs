/*
 * Runs the dialog for editing which groups and users hold one role on one resource, with the
 * module, resource and role taken from the request's moduleId, resourceId and roleId values. The
 * first request looks up the role's name and keeps it in view state, and each render uses it to
 * build the page and wizard titles for the selected editor tab. The editor asks this control for
 * its data, filtered by role and by whether an assignment holds a group or a user, and for tab
 * captions, filled with counts from a named query. The OK button validates the editor, writes its
 * added, modified and deleted rows into the resource's role binding, saves, and then closes the
 * dialog through client script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Extensions.Utility;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RoleAssignmentsContainer : SequenceUserControl
    {
        protected System.Web.UI.UpdatePanel updatePanel;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage RoleAssignmentsPage;

        /// <summary>
        /// Kept in view state because OnLoad sets it only on the first request, and the titles
        /// built in OnPreRender still need it on every postback.
        /// </summary>
        protected string RoleName
        {
            get { return (string)ViewState["RoleName"]; }
            set { ViewState["RoleName"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // If moduleId or RoleId is missing or does not parse, RoleName stays null and the
            // titles end in "- " with no name.
            if (!IsPostBack)
            {
                IAccessControlService accessControlService = GetService<IAccessControlService>();

                Guid moduleId = Guid.Empty;

                if (Guid.TryParse(Request["moduleId"], out moduleId))
                {
                    // The role manager is disposed right after the name is read; only the name
                    // string is kept.
                    using (var roleManager = accessControlService.GetRoleManager(moduleId))
                    {
                        int roleId = 0;

                        if (int.TryParse(Request["RoleId"], out roleId))
                        {
                            var role = roleManager.Roles[roleId];

                            RoleName = role.Name;
                        }
                    }
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RoleAssignmentsEditor roleAssignmentsEditor = RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl");
            // A trailing "*" is added to the browser title while the editor holds unsaved changes,
            // e.g. tab 1 with RoleName "Approvers" and pending edits gives "Select Users -
            // Approvers*".
            bool hasChanges = roleAssignmentsEditor.HasChanges;

            if (roleAssignmentsEditor.SelectedTabIndex == 0)
            {
                // The inner assignment sets the wizard page title without the asterisk and passes
                // the same text on to the page title; tab indexes other than 0 and 1 leave both
                // titles unchanged.
                SequencePage.Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select Groups - {0}", RoleName), hasChanges ? "*" : string.Empty);
            }
            else if (roleAssignmentsEditor.SelectedTabIndex == 1)
            {
                SequencePage.Title = string.Format("{0}{1}", RoleAssignmentsPage.Title = string.Format("Select Users - {0}", RoleName), hasChanges ? "*" : string.Empty);
            }

            // Runs on every render, so the client-side flag follows the editor's state after each
            // postback.
            MarkChangesTookPlace(hasChanges);

            ScriptManager.RegisterClientScriptInclude(SequencePage, this.GetType(), "RoleAssignmentPagejs", UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Security/RoleAssignmentPage.js"));
        }

        protected void MarkChangesTookPlace(bool hasChanges)
        {
            // bool.ToString gives "True" or "False", so the text is lower-cased to form a
            // JavaScript boolean literal such as MarkChangesTookPlace(true);.
            ScriptManager.RegisterStartupScript(SequencePage, this.Page.GetType(), "ChangesTookPlace", string.Format("MarkChangesTookPlace({0});", hasChanges.ToString().ToLowerInvariant()), true);
        }

        protected void OkButton_Click(object sender, EventArgs e)
        {
            // The editor's validators must run before SequencePage.IsValid is read; if the page is
            // invalid nothing is saved and the dialog stays open.
            RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl").Validate();

            if (SequencePage.IsValid)
            {
                try
                {
                    AcceptChanges();

                    // Reached only if AcceptChanges did not throw; it marks the dialog result as
                    // true and asks the top window to close it.
                    ScriptManager.RegisterStartupScript(SequencePage, this.GetType(), "OK", "window.returnValue = true; top.closeDialog(window);", true);
                }
                catch (Exception ex)
                {
                    // On failure the dialog stays open, the client flag saved is set to false and
                    // the exception is shown to the user.
                    ScriptManager.RegisterStartupScript(SequencePage, this.GetType(), "Error", "saved = false;", true);

                    ((IUIService)this).ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Writes the editor's pending changes into the role binding and saves them. Exceptions are
        /// not caught here, so a failed save reaches the catch in OkButton_Click.
        /// </summary>
        private void AcceptChanges()
        {
            IAccessControlService accessControlService = GetService<IAccessControlService>();

            Guid moduleId = Guid.Empty;
            Guid resourceId = Guid.Empty;
            int roleId = 0;

            // All three values must parse; if any fails, the method returns without saving, and
            // the caller still closes the dialog because nothing was thrown.
            if (Guid.TryParse(Request["moduleId"], out moduleId) && Guid.TryParse(Request["resourceId"], out resourceId) && int.TryParse(Request["roleId"], out roleId))
            {
                var resourceSecurity = accessControlService.GetResourceSecurity(moduleId, resourceId);

                var roleBinding = resourceSecurity.RoleBindings[roleId];

                RoleAssignmentsEditor roleAssignmentsEditor = RoleAssignmentsPage.FindControl<RoleAssignmentsEditor>("RoleAssignmentsEditorControl");

                var changeCollection = roleAssignmentsEditor.GetChanges();

                // With no pending changes, neither the resource nor the editor is asked to accept
                // changes.
                if (changeCollection.Count > 0)
                {
                    foreach (var change in changeCollection)
                    {
                        switch (change.State)
                        {
                            case RoleAssignmentDataState.Added:

                                // New rows are turned into principals and added to the binding;
                                // deleted rows are removed from it the same way below.
                                roleBinding.Add(change.ToPrincipal());

                                break;

                            case RoleAssignmentDataState.Modified:

                                // Modified rows are matched by id to an existing assignment; if no
                                // match is found, the change is skipped without error.
                                var roleAssignment = roleBinding[change.Id];

                                if (roleAssignment != null)
                                {
                                    // The entry type is worked out again from the edited flags, so
                                    // changing IncludeChildren or the role in group can change a
                                    // plain Group entry into a composite or with-children one.
                                    roleAssignment.Entry.Type = GetRoleAssignmentEntryType(change.IncludeChildren, change.RoleInGroupId);
                                    roleAssignment.Entry.GroupId = change.GroupId;
                                    // -1 from the editor means no role in group and is stored as
                                    // null.
                                    roleAssignment.Entry.RoleInGroupId = change.RoleInGroupId != -1 ? change.RoleInGroupId : null;
                                    roleAssignment.Entry.UserId = change.EmployeeId;
                                    roleAssignment.Entry.AssignedByUserId = change.AssignedByUserId;
                                    roleAssignment.Entry.AssignedByActivityInstanceId = change.AssignedByActivityInstanceId;
                                }

                                break;

                            case RoleAssignmentDataState.Deleted:

                                roleBinding.Delete(change.ToPrincipal());

                                break;
                        }
                    }

                    // The resource is saved before the editor clears its change tracking; if the
                    // save throws, the editor keeps its pending changes and the user can retry.
                    resourceSecurity.AcceptChanges();

                    roleAssignmentsEditor.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Supplies the editor's list for the requested tab. Nothing is bound if the sender is not
        /// a BaseDataBoundControl or the request values do not parse.
        /// </summary>
        protected void RoleAssignmentsEditorControl_NeedDataSource(object sender, RoleAssignmentsNeedDataSourceEventArgs args)
        {
            Guid moduleId = Guid.Empty;
            Guid resourceId = Guid.Empty;
            int roleId = 0;

            RoleAssignmentDataCollection roleAssignments = null;

            if (Guid.TryParse(Request["moduleId"], out moduleId) && Guid.TryParse(Request["resourceId"], out resourceId) && int.TryParse(Request["roleId"], out roleId))
            {
                using (ResourceSecurity resourceSecurity = GetService<IAccessControlService>().GetResourceSecurity(moduleId, resourceId))
                {
                    BaseDataBoundControl dataBoundControl = sender as BaseDataBoundControl;

                    var roleBinding = resourceSecurity.RoleBindings[roleId];

                    if (dataBoundControl != null)
                    {
                        switch (args.DataSourceType)
                        {
                            case RoleAssignmentsDataSourceType.Group:

                                // Group tab: assignments for this role whose entry has a GroupId.
                                roleAssignments = new RoleAssignmentDataCollection(resourceSecurity.RoleAssignments.Where(ra => ra.Entry.RoleInternalId == roleId && ra.Entry.GroupId.HasValue), this);

                                break;

                            case RoleAssignmentsDataSourceType.User:

                                // User tab: assignments for this role whose entry has a UserId; an
                                // unknown DataSourceType binds null.
                                roleAssignments = new RoleAssignmentDataCollection(resourceSecurity.RoleAssignments.Where(ra => ra.Entry.RoleInternalId == roleId && ra.Entry.UserId.HasValue), this);

                                break;
                        }

                        dataBoundControl.DataSource = roleAssignments;
                    }
                }
            }
        }

        /// <summary>
        /// Hides both expression tabs and labels the Groups and Users tabs with their assignment
        /// counts, e.g. "Groups (3)" and "Users (12)".
        /// </summary>
        protected void RoleAssignmentsEditorControl_TabsPreRender(object sender, TabsPreRenderEventArgs args)
        {
            try
            {
                args.GroupExpressionsTab.Visible = false;
                args.UserExpressionsTab.Visible = false;

                DataContext dataContext = DataContextManager.CreateDataContext(GetService<IEntityDataModelService>().GetDataModel((EntityNamespace)"sys.internal:Security"), this);
                dataContext.EntityModel.GetQuery((EntityName)"CountOfGroupAndUserRoleAssignments");

                // The query takes its parameters by position, so the insertion order moduleUId,
                // resourceUId, roleId must match the query; the raw request strings are passed
                // without parsing.
                OrderedDictionary paramList = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
                paramList["moduleUId"] = Request["moduleId"];
                paramList["resourceUId"] = Request["resourceId"];
                paramList["roleId"] = Request["roleId"];

                object[] paramValues = new object[paramList.Count];
                paramList.Values.CopyTo(paramValues, 0);

                var result = dataContext.ExecuteQuery("CountOfGroupAndUserRoleAssignments", paramValues);

                // The first row holds both counts; if the query returns no row, both tabs show
                // zero.
                if (result.Count > 0)
                {
                    var row = (IDataRow)result[0];

                    args.GroupsTab.Text = string.Format("Groups ({0})", row["NumberOfGroupRoleAssignments"]);
                    args.UsersTab.Text = string.Format("Users ({0})", row["NumberOfUserRoleAssignments"]);
                }
                else
                {
                    args.GroupsTab.Text = "Groups (0)";
                    args.UsersTab.Text = "Users (0)";
                }
            }
            catch (Exception ex)
            {
                #region TraceSource

                // Any failure in the query or the data model is traced and not rethrown, so the
                // tabs still render, showing zero counts.
                DiagnosticUtility.Designtime.TraceException(ex.Message, ex);

                #endregion

                args.GroupsTab.Text = "Groups (0)";
                args.UsersTab.Text = "Users (0)";
            }
        }

        /// <summary>
        /// Chooses the entry type from two flags, treating null and -1 as no role in group. For
        /// example, (true, 5) gives GroupWithChildrenCompositeRole, (true, -1) gives
        /// GroupWithChildren, (false, 5) gives GroupCompositeRole and (false, null) gives Group.
        /// </summary>
        private RoleAssignmentEntryType GetRoleAssignmentEntryType(bool includesChildren, int? rolesInGroup)
        {
            RoleAssignmentEntryType type = RoleAssignmentEntryType.Group;

            if (includesChildren)
            {
                type = rolesInGroup.HasValue && rolesInGroup != -1 ? RoleAssignmentEntryType.GroupWithChildrenCompositeRole : RoleAssignmentEntryType.GroupWithChildren;
            }
            else
            {
                type = rolesInGroup.HasValue && rolesInGroup != -1 ? RoleAssignmentEntryType.GroupCompositeRole : RoleAssignmentEntryType.Group;
            }

            return type;
        }
    }
}
