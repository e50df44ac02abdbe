/*
 * Edits one role's name, description and action permissions for one component of a module; the
 * module, role and component come from the query string. CreateChildControls fills the
 * AccessControlRole editor from the role manager. OnLoad hooks the master page's update button to
 * OnUpdateButtonClick, which writes the editor's values back to the role, commits them and returns
 * to the roles list. Cancel returns to the same list on the client side.
 */
using System;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Security.AccessControl;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using System.Web.UI;

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateAccessControlRole : TableUpdateBasePage
	{
		protected System.Web.UI.WebControls.Label lblTableName;
		protected SelleZo.Sequence.Studio.Controls.HelpLinkButton helpLinkButton;
		protected AccessControlRole AccessControlRole;

		public override Guid TableId
		{
			get { return Guid.Empty; }
		}

		public override string QueryPath
		{
			get { return string.Empty; }
		}

		protected override Security.TablePermissionAccess GetAccessPermission()
		{
			// Reports write access as the permission this page requires.
			return Security.TablePermissionAccess.Write;
		}

		protected virtual Guid ModuleId
		{
			get
			{
				Guid moduleId;
				Sequence.Utility.GuidUtil.TryParse(Request.QueryString["ModuleId"], out moduleId);
				return moduleId;
			}
		}
		
		/// <summary>
		/// Read from the "UniqueId" query key, which matches the data-key pair the roles grid puts
		/// in its edit link.
		/// </summary>
		protected virtual Guid RoleId
		{
			get
			{
				Guid moduleId;
				Sequence.Utility.GuidUtil.TryParse(Request.QueryString["UniqueId"], out moduleId);
				return moduleId;
			}
		}

		protected virtual string ComponentName
		{
			get { return Request.QueryString["ComponentName"]; }
		}

		protected internal override string Direction
		{
			get
			{
				return "Ltr";
			}
		}
		
		/// <summary>
		/// Sets the titles.
		/// </summary>
		protected override void SetTitles()
		{
			lblTableName.Text = Resources.RsTableNames.ResourceManager.GetString("SecuriryRole" + ModuleId.ToString("N").ToUpper());
		}

		protected override void InitializeCulture()
		{
			Page.Culture = "en-GB";
			Page.UICulture = "en-GB";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Master.UpdateButtonClick += new EventHandler<EventArgs>(OnUpdateButtonClick);
			// ComponentName is JS-escaped inside the literal and then URI-encoded in the browser
			// by encodeURIComponent.
			Master.CancelClientClick = "window.navigate('AccessControlRoles.aspx?ModuleId=" + ModuleId + "&ComponentName='+encodeURIComponent('" + System.Web.HttpUtility.JavaScriptStringEncode(ComponentName) + "'));";
			// With the update client script cleared, the update button posts back to
			// OnUpdateButtonClick.
			Master.UpdateClientClick = string.Empty;
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				try
				{
					var accessControlMgr = Engine.GetService<Security.AccessControl.IAccessControlService>();
					var roleManager = accessControlMgr.GetRoleManager(ModuleId, true);

					var role = roleManager.Roles.FirstOrDefault(r => r.Id == RoleId);
					
					if (role != null)
					{
						role.Name = AccessControlRole.Name;
						role.Description = AccessControlRole.Description;

						var ruleSet = role.RuleSet[ComponentName];

						var newAllowedActions = AccessControlRole.AllowedActions;
						var newDeniedActions = AccessControlRole.DeniedActions;
						
						// Every action in the component's rule set is reassigned. An action
						// becomes Permit if its value is in the allowed list, otherwise Deny if it
						// is in the denied list, otherwise NotSpecified. An action in both lists
						// gets Permit; an action in neither list loses any earlier setting.
						foreach (var action in ruleSet.Actions)
						{
							AuthorizedActionAccessType accessType = AuthorizedActionAccessType.NotSpecified;
							if (newAllowedActions.Any(k => k == action.Value))
							{
								accessType = AuthorizedActionAccessType.Permit;
							}
							else if (newDeniedActions.Any(k => k == action.Value))
							{
								accessType = AuthorizedActionAccessType.Deny;
							}

							ruleSet[action.Name] = accessType;
						}
					}

					// AcceptChanges runs even when no role matched RoleId.
					roleManager.AcceptChanges();
					// Redirecting with endResponse true aborts the thread, and the empty
					// ThreadAbortException catch keeps that from being logged or shown as an
					// error.
					this.RedirectDataViewPage();
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					// Errors are logged and shown, and the user stays on the page.
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
					GetService<Design.Web.IUIService>().ShowError(ex);
				}
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Also runs on postbacks. If no role matches RoleId, only the module and component are
			// set on the editor.
			this.AccessControlRole.ModuleId = ModuleId;
			this.AccessControlRole.ComponentName = ComponentName;

			var accessControlMgr = Engine.GetService<Security.AccessControl.IAccessControlService>();
			var roleManager = accessControlMgr.GetRoleManager(ModuleId);

			var role = roleManager.Roles.FirstOrDefault(r => r.Id == RoleId);
			
			if (role != null)
			{
				this.AccessControlRole.RoleId = role.Id;
				this.AccessControlRole.Name = role.Name;
				this.AccessControlRole.Description= role.Description;
				// Only the action values are copied into lists; the update handler compares them
				// against each action's Value.
				this.AccessControlRole.AllowedActions= role.RuleSet[ComponentName].AllowedActions.Select(a=>a.Value).ToList();
				this.AccessControlRole.DeniedActions = role.RuleSet[ComponentName].DeniedActions.Select(a => a.Value).ToList();
			}
		}

		protected override void RedirectDataViewPage()
		{
			// Returns to the roles list for the same module and component.
			Response.Redirect("AccessControlRoles.aspx?ModuleId=" + ModuleId + "&ComponentName=" + ComponentName, true);
		}
		
		public new TableUpdatePage Master
		{
			get { return (TableUpdatePage)base.Master; }
		}
	}
}
