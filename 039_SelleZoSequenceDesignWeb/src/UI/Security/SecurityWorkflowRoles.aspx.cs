/*
 * A page that edits role permissions for one module inside a workflow space, with the module and
 * component taken from the query string. During CreateChildControls the IDs are passed to the
 * roles list control on the first wizard page. When that list asks for data, each role becomes a
 * row with its allowed and denied actions for the component, whether it has any bindings, and
 * whether one of them is the Everyone principal. Toggling Everyone adds or removes that binding,
 * saves the change and drops the cached resource. The role-assignment button of each row opens a
 * modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Management;
using SelleZo.Sequence.Design.Web.UI.Security.Controls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Accessors;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class SecurityWorkflowRoles : WorkflowSpacePage
	{
		private ResourceSecurity resource;

		protected WizardForm WizardForm;

		protected WizardTemplatedPage PermissionsGridPage;

		protected virtual Guid ModuleId
		{
			get
			{
				Guid id;
				GuidUtil.TryParse(this.Request.QueryString["ModuleId"], out id);
				return id;
			}
		}

		protected virtual string ComponentName
		{
			get { return Request.QueryString["ComponentName"]; }
		}

		private ResourceSecurity Resource
		{
			get
			{
				// The resource security is loaded lazily and reused within the request until it is
				// set to null.
				if (this.resource == null)
				{
					this.resource = Engine.GetService<IAccessControlService>().GetResourceSecurity(ModuleId, WorkflowSpaceId);
				}
				return this.resource;
			}

			set
			{
				this.resource = value;
			}
		}

		private SecurityRolesList RoleList
		{
			// Only the first wizard page is searched for the roles list.
			get { return this.WizardForm.WizardPages[0].FindControl<SecurityRolesList>("SecurityRolesList"); }
		}


		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			this.RoleList.ModuleId = ModuleId;
			this.RoleList.ComponentName = this.ComponentName;
			this.RoleList.ResourceId = this.WorkflowSpaceId;
		}

		protected void SecurityRolesList_NeedDataSource(object sender, RolesNeedDataSourceEventArgs args)
		{
			List<RoleData> roleData = new List<RoleData>();

			var control = sender as BaseDataBoundControl;

			if (control != null)
			{
				foreach (Role role in args.Roles)
				{
					RoleData data = new RoleData();
					data.Id = role.InternalId;
					data.Name = role.Name;
					// The role's rule set is indexed by the component name, and its action sets
					// are bound as strings.
					data.Allowed = role.RuleSet[this.ComponentName].AllowedActions.ToString();
					data.Denied = role.RuleSet[this.ComponentName].DeniedActions.ToString();

					// Populated is true when the role has at least one binding of any kind.
					data.Populated = this.Resource.RoleBindings[role.InternalId].Count() > 0;
					data.Everyone = this.Resource.RoleBindings[role.InternalId].Any(b => b is EveryonePrincipalReference);

					roleData.Add(data);
				}

				control.DataSource = roleData;
			}
		}

		protected void SecurityRolesList_EveryoneCheckedChanged(object sender, EveryoneCheckedChangedEventArgs args)
		{
			Int32 roleId = args.Role.InternalId;
			PrincipalReference everyoneReference = this.Resource.RoleBindings[roleId].FirstOrDefault(b => b is EveryonePrincipalReference);

			if (args.Everyone)
			{
				// An Everyone binding is added only if none exists, so it is never duplicated.
				if (everyoneReference == null)
				{
					this.Resource.RoleBindings[roleId].Add(new EveryonePrincipalReference());
				}
			}
			else
			{
				if (everyoneReference != null)
				{
					this.Resource.RoleBindings[roleId].Delete(everyoneReference);
				}
			}

			this.Resource.AcceptChanges();
			// Clearing the field makes the next read of Resource fetch a fresh copy from the
			// service.
			this.Resource = null;
		}

		protected void SecurityRolesList_RoleAssignmentsOptionsItemDataBinding(object sender, RoleAssignmentsOptionsItemDataBindingEventArgs args)
		{
			RoleAssignmentsOptions dialog = new RoleAssignmentsOptions(this, this.ModuleId, this.WorkflowSpaceId, args.InternalRoleId);
			dialog.CancelPostBack = false;
			// The button's client click opens the dialog built for this role.
			args.Button.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(dialog);
		}

		/// <summary>
		/// The row shape bound to the roles list.
		/// </summary>
		private class RoleData : IAccessControlRoleData
		{
			public Int32 Id { get; set; }
			public String Name { get; set; }
			public String Allowed { get; set; }
			public String Denied { get; set; }
			public Boolean Populated { get; set; }
			public Boolean Everyone { get; set; }
		}
	}
}
