/*
 * Provides the wizard page for a sharing activity, whose roles page lists security roles together
 * with the activity's role assignments. Roles whose workflow runtime rule set denies ViewInstance
 * are removed from the list. Each remaining role is bound as a row that flags whether the activity
 * assigns it and whether an Everyone assignment exists. Toggling Everyone edits a draft of the
 * activity through the host's edit context and submits only the definition. Each role's options
 * button opens a modal dialog on the role assignments page, built from the module, workflow,
 * activity and role ids.
 */
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Activities.AccessControl;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Executing;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl.Activities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
	public class SharingActivityWizard : ActivityWizardView
	{
		private static readonly Guid workflowModuleId				= new Guid("c1f6a78e-2004-4001-a7dd-c5e5ff315d9b");
		/// <summary>
		/// Placeholders in order: module id, workflow id, activity id and the role's internal id.
		/// </summary>
		private const string		 roleAssignmentsUrl				= "~/Web/UI/Activities/AccessControl/RoleAssignments.aspx?ModuleId={0}&workflowId={1}&activityId={2}&roleId={3}";
		private const int			 SecurityRoleListPageIndex		= 1;
		private const string		 ComponentName					= "SelleZo.Sequence.WorkflowRuntime";

		/// <summary>
		/// The details page for this wizard is the security role list page, index 1.
		/// </summary>
		protected override int			DetailsPageIndex => SecurityRoleListPageIndex;
		/// <summary>
		/// Read from the ModuleId query string value; missing or unparsable input yields
		/// Guid.Empty.
		/// </summary>
		protected virtual	Guid			ModuleId => Utility.GuidUtil.TryParse(this.Request.QueryString["ModuleId"], out var moduleId) ? moduleId : Guid.Empty;

		protected WizardForm			WizardForm;
		protected WizardTemplatedPage	ActivityDetailsPage;
		protected WizardTemplatedPage	RolesPage;

		public override WizardForm Wizard => this.WizardForm;


		/// <summary>
		/// Cast of the host's workflow element; the page assumes it hosts a SharingActivity.
		/// </summary>
		private SharingActivity Activity => (SharingActivity)this.Host.WorkflowElement;

		/// <summary>
		/// Row shape bound to the security roles list, one row per role.
		/// </summary>
		private class RoleData : IAccessControlRoleData
		{
			public int		Id		{ get; set; }
			public string	Name	{ get; set; }
			public string   Allowed { get; set; }
			public string   Denied  { get; set; }
			public bool     Populated { get; set; }
			public bool		Everyone  { get; set; }
		}

		protected void OnWizardActivePageChanged(object sender, EventArgs e)
		{
			var index = Wizard.ActivePageIndex;
		}

		protected void RoleList_PopulateRolesList(object sender, RolesPopulatingEventArgs args)
		{
			// Filtering happens on the role list before binding, so a role denied ViewInstance for
			// the workflow runtime component never appears.
			args.Roles.RemoveAll(role => role.RuleSet[ComponentName].DeniedActions.Contains("ViewInstance"));
		}

		protected void SecurityRolesList_NeedDataSource(object sender, RolesNeedDataSourceEventArgs args)
		{
			var dataSource = new List<RoleData>();
			// The data source is set only when the sender is a data-bound control; any other
			// sender receives nothing.
			if (sender is System.Web.UI.WebControls.BaseDataBoundControl controlData)
			{
				foreach (var role in args.Roles)
				{
					// Populated is true when the activity has any assignment for the role, and
					// Everyone when any of those is an Everyone assignment.
					var assignments = this.Activity.RoleAssignments.Where(ra => ra.RoleId == role.Id);
					dataSource.Add(new RoleData
					{
						Id				= role.InternalId,
						Name			= role.Name,
						Allowed         = role.RuleSet[ComponentName].AllowedActions.ToString(),
						Denied          = role.RuleSet[ComponentName].DeniedActions.ToString(),
						Populated       = assignments.Any(),
						Everyone        = assignments.Any(ra => ra.Everyone),
					});
				}

				controlData.DataSource = dataSource;
			}
		}

		protected void SecurityRolesList_EveryoneCheckedChanged(object sender, EveryoneCheckedChangedEventArgs args)
		{
			var roleId = args.Role.Id;
			// Looked up on the current activity, not the draft: an Everyone assignment is added
			// only when none exists yet, which avoids duplicates, and removal looks again in the
			// draft's own collection.
			var roleAssignment = this.Activity.RoleAssignments.FirstOrDefault(ra => ra.Everyone && ra.RoleId == roleId);

			try
			{
				using (var editContext = this.Host.RequestEditContext())
				{
					var activityDraft = (SharingActivity)editContext.RootWorkflowElement;
					if (args.Everyone)
					{
						if (roleAssignment == null)
						{
							activityDraft.RoleAssignments.Add(new RoleAssignmentElement { Everyone = true, RoleId = roleId });
						}
					}
					else
					{
						if (roleAssignment != null)
						{
							// Removes the draft's own matching everyone assignment from the draft's
							// collection.
							var draftAssignment = activityDraft.RoleAssignments.FirstOrDefault(ra => ra.Everyone && ra.RoleId == roleId);
							if (draftAssignment != null)
							{
								activityDraft.RoleAssignments.Remove(draftAssignment);
							}
						}
					}

					// Only the workflow definition is submitted, and the using block disposes the
					// edit context afterwards.
					editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
				}
			}
			catch (UnauthorizedAccessException ex) { this.ShowError(ex.Message); }
			catch { throw; }
		}

		protected void SecurityRolesList_RoleAssignmentsOptionsItemDataBinding(object sender, RoleAssignmentsOptionsItemDataBindingEventArgs args)
		{
			// The role's internal id, not its Id, fills the last query string value.
			var roleAssignmentPickerUrl = string.Format(SharingActivityWizard.roleAssignmentsUrl, this.ModuleId, this.Activity.Workflow.Id, this.Activity.Id, args.InternalRoleId);
			var opt = new RoleAssignmentsOptions(this, roleAssignmentPickerUrl) { CancelPostBack = false };

			args.Button.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(opt);
		}

		private void ShowError(string message) => this.GetService<IUIService>().ShowError(message);
	}
}
