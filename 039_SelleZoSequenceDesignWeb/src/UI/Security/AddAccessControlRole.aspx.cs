/*
 * Lets a user create an access control role for the module and component named in the query
 * string. On load it hooks the master page's add and cancel buttons. CreateChildControls hands the
 * module and component to the role editor control. On add, it creates and saves the role through
 * the role manager, then sets every action in the component's rule set from the editor's allowed
 * and denied lists, saves again and returns to the role list.
 */
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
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
	public class AddAccessControlRole : TableAddBasePage
	{
		protected Label lblTableName;
		protected WebControls.HelpLinkButton helpLinkButton;
		protected AccessControlRole AccessControlRole;

		public override Guid TableId
		{
			get { return Guid.Empty; }
		}

		public override string QueryPath
		{
			get { return string.Empty; }
		}

		protected virtual Guid ModuleId
		{
			get
			{
				Guid moduleId;
				// The result of TryParse is ignored, so whatever GuidUtil leaves in the out value
				// is returned.
				GuidUtil.TryParse(Request.QueryString["ModuleId"], out moduleId);
				return moduleId;
			}
		}

		protected internal override string Direction
		{
			get
			{
				return "Ltr";
			}
		}

		protected override void InitializeCulture()
		{
			// The culture is fixed to en-GB whatever the browser asks for.
			Page.Culture = "en-GB";
			Page.UICulture = "en-GB";
		}

		protected override TablePermissionAccess GetAccessPermission()
		{
			// Only users with write access to the table may open this page.
			return TablePermissionAccess.Write;
		}

		protected virtual string ComponentName
		{
			get
			{
				return Request.QueryString["ComponentName"];
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Master.AddButtonClick += OnAddButtonClick;
			Master.CancelButtonClick += OnCancelButtonClick;
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			RedirectDataViewPage();
		}

		protected override void SetTitles()
		{
			// The resource key is "SecuriryRole" plus the module id as 32 uppercase hex digits
			// without hyphens (format "N"), so each module gets its own title.
			this.lblTableName.Text = RsTableNames.ResourceManager.GetString(string.Concat("SecuriryRole", this.ModuleId.ToString("N").ToUpper()));
		}

		protected void OnAddButtonClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				try
				{
					// Get RoleManager so we can add a Role
					RoleManager roleManager = Engine.GetService<IAccessControlService>().GetRoleManager(ModuleId, true);

					// Create a Role
					var role = roleManager.Roles.Add(AccessControlRole.Name, AccessControlRole.Description);

					// Save Role changes
					roleManager.AcceptChanges();

					// The rule set is read from the role after the first AcceptChanges, and the
					// action settings are saved by a second AcceptChanges below.
					var ruleSet = role.RuleSet[ComponentName];
					var allowedActions = AccessControlRole.AllowedActions;
					var deniedActions = AccessControlRole.DeniedActions;
					// An action listed as allowed gets Permit even if it is also listed as denied.
					// An action in neither list gets NotSpecified.
					foreach (var action in ruleSet.Actions)
					{
						var actionAccessType = AuthorizedActionAccessType.NotSpecified;
						if (allowedActions.Any(k => k == action.Value))
						{
							actionAccessType = AuthorizedActionAccessType.Permit;
						}
						else if (deniedActions.Any(k => k == action.Value))
						{
							actionAccessType = AuthorizedActionAccessType.Deny;
						}
						// Matching uses the action's Value, but the rule set is written under the
						// action's Name.
						ruleSet[action.Name] = actionAccessType;
					}

					// Save Role changes
					roleManager.AcceptChanges();

					RedirectDataViewPage();
				}
				catch (ThreadAbortException)
				{
					// Redirect with endResponse true aborts the thread. Rethrowing here keeps that
					// abort out of the general handler below.
					throw;
				}
				catch (Exception exception)
				{
					// Other failures are only logged. No redirect happens and the page renders
					// again.
					DiagnosticUtility.EventLog.LogError(exception.Message, exception);
				}
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// The editor gets the module and component on every request, after the base class has
			// built the child controls.
			this.AccessControlRole.ModuleId = this.ModuleId;
			this.AccessControlRole.ComponentName = this.ComponentName;
		}

		protected override void RedirectDataViewPage()
		{
			try
			{
				// The module and component are carried back to the list page. The abort raised by
				// ending the response is caught here.
				Response.Redirect("AccessControlRoles.aspx?ModuleId=" + this.ModuleId + "&ComponentName=" + this.ComponentName, true);
			}
			catch (ThreadAbortException)
			{

			}
		}

		/// <summary>
		/// The cast fails if the page's master is not a TableAddPage. It is needed to reach
		/// AddButtonClick and CancelButtonClick.
		/// </summary>
		public new TableAddPage Master { get { return (TableAddPage)base.Master; } }
	}
}
