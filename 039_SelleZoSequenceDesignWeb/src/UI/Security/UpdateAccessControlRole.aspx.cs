/*
 * Lets a user edit an existing access control role, found by the module and role ids in the query
 * string. CreateChildControls loads the role into the editor control: name, description, and the
 * values of allowed and denied actions for the component. On update, it copies the editor's values
 * back onto the role, resets every action of the component's rule set to Permit, Deny or
 * NotSpecified, saves through the role manager and returns to the role list. Failures are logged
 * and the user stays on the page.
 */
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using System;
using System.Linq;
using System.Threading;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class UpdateAccessControlRole : TableUpdateBasePage
	{
		protected Label lblTableName;
		protected WebControls.HelpLinkButton helpLinkButton;
		protected Controls.AccessControlRole AccessControlRole;

		public override Guid TableId
		{
			get { return Guid.Empty; }
		}

		public override string QueryPath
		{
			get { return string.Empty; }
		}

		protected override TablePermissionAccess GetAccessPermission()
		{
			return TablePermissionAccess.Write;
		}

		protected virtual Guid ModuleId
		{
			get
			{
				Guid moduleId;
				// The result of TryParse is ignored, so a missing or bad ModuleId yields whatever
				// GuidUtil leaves in the out value.
				GuidUtil.TryParse(Request.QueryString["ModuleId"], out moduleId);
				return moduleId;
			}
		}

		protected virtual Guid RoleId
		{
			get
			{
				Guid roleId;
				// The role id comes from the "UniqueId" parameter.
				GuidUtil.TryParse(Request.QueryString["UniqueId"], out roleId);
				return roleId;
			}
		}

		protected virtual string ComponentName
		{
			get
			{
				return Request.QueryString["ComponentName"];
			}
		}

		protected internal override string Direction
		{
			get
			{
				return "Ltr";
			}
		}

		protected override void SetTitles()
		{
			// The resource key is "SecuriryRole" plus the module id in "N" format, uppercased, for
			// example "SecuriryRole" followed by 32 hex digits.
			this.lblTableName.Text = RsTableNames.ResourceManager.GetString(string.Concat("SecuriryRole", this.ModuleId.ToString("N").ToUpper()));
		}

		protected override void InitializeCulture()
		{
			Page.Culture = "en-GB";
			Page.UICulture = "en-GB";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Master.UpdateButtonClick += OnUpdateButtonClick;
			Master.CancelButtonClick += OnCancelButtonClick;
			Master.UpdateClientClick = string.Empty;
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			RedirectDataViewPage();
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				try
				{
					// Get RoleManager so we can update a Role
					RoleManager roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId, true);

					// Find the Role
					var role = roleManager.Roles.FirstOrDefault(r => r.Id == this.RoleId);
					// If no role has this id, nothing is changed. AcceptChanges still runs and the
					// page still redirects.
					if (role != null)
					{
						role.Name = AccessControlRole.Name;
						role.Description = AccessControlRole.Description;

						var ruleSet = role.RuleSet[ComponentName];
						var allowedActions = AccessControlRole.AllowedActions;
						var deniedActions = AccessControlRole.DeniedActions;
						foreach (var action in ruleSet.Actions)
						{
							var actionAccessType = AuthorizedActionAccessType.NotSpecified;
							// Allowed is checked first, so an action in both lists becomes Permit.
							// An action in neither list is reset to NotSpecified.
							if (allowedActions.Any(k => k == action.Value))
							{
								actionAccessType = AuthorizedActionAccessType.Permit;
							}
							else if (deniedActions.Any(k => k == action.Value))
							{
								actionAccessType = AuthorizedActionAccessType.Deny;
							}
							// The setting is written under the action's Name, while the editor
							// lists hold action Values.
							ruleSet[action.Name] = actionAccessType;
						}
					}

					// Save Role changes
					roleManager.AcceptChanges();

					RedirectDataViewPage();
				}
				catch (ThreadAbortException)
				{
					// Rethrowing keeps the abort from Response.Redirect out of the logging
					// handler.
					throw;
				}
				catch (Exception exception)
				{
					// Only logged, with no redirect, so the edit form renders again.
					DiagnosticUtility.EventLog.LogError(exception.Message, exception);
				}
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			this.AccessControlRole.ModuleId = this.ModuleId;
			this.AccessControlRole.ComponentName = this.ComponentName;

			// The editor is filled from the stored role only when the id matches. Otherwise it
			// keeps just the module and component.
			var role = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId).Roles.FirstOrDefault(r => r.Id == this.RoleId);
			if (role != null)
			{
				this.AccessControlRole.RoleId = role.Id;
				this.AccessControlRole.Name = role.Name;
				this.AccessControlRole.Description = role.Description;

				// The editor works with action values, so the allowed and denied actions are
				// projected to their Value lists.
				this.AccessControlRole.AllowedActions = role.RuleSet[ComponentName].AllowedActions.Select(a => a.Value).ToList();
				this.AccessControlRole.DeniedActions = role.RuleSet[ComponentName].DeniedActions.Select(a => a.Value).ToList();
			}
		}

		protected override void RedirectDataViewPage()
		{
			try
			{
				// The module and component are passed back so the list page shows the same scope.
				// The abort from ending the response is caught here.
				Response.Redirect("AccessControlRoles.aspx?ModuleId=" + this.ModuleId + "&ComponentName=" + this.ComponentName, true);
			}
			catch (ThreadAbortException)
			{

			}
		}

		public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }
	}
}
