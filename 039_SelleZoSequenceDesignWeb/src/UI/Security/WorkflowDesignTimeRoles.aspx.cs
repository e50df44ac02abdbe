/*
 * Page for workflow design-time roles, built on SecurityRolesBasePage. Its overrides supply the
 * workflow design-time module id, the component name, resource texts for the wizard title, content
 * title, hint and note, and the two actions that can be granted. ModuleAssignmentsUrl is a format
 * string whose three slots take the module id, resource id and role id, in that order.
 * CreateChildControls adds the Roles control to RolesPlaceholder only after
 * base.CreateChildControls has run.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.AccessControl;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Forms.Configuration;
using SelleZo.Sequence.Forms.Web.Configuration;
using SelleZo.Sequence.Forms.Web.Configuration.WebControls;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Forms.Web.UI.Forms;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public partial class WorkflowDesignTimeRoles : SecurityRolesBasePage
	{
		#region Properties

		protected override Guid ModuleId
		{
			get
			{
				return WorkflowDesignTimeAccessControlModuleExtensions.WorkflowDesignTimeModuleId;
			}
		}

		protected override string ModuleAssignmentsUrl
		{
			get
			{
				return "~/Web/UI/Security/DesignTimeRoleAssignments.aspx?ModuleId={0}&resourceId={1}&roleId={2}";
			}
		}
		
		protected override string ComponentName
		{
			get
			{
				return "SelleZo.Sequence.WorkflowDesignTime";
			}
		}

		protected override string WizardTitle
		{
			get
			{
				return SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText.DesigntimeRolesWizardTitle;
			}
		}

		protected override string ContentTitle
		{
			get
			{
				return SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText.DesigntimeRolesTitle;
			}
		}

		protected override string ContentHint
		{
			get
			{
				return SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText.DesigntimeRolesHint;
			}
		}

		protected override string ContentNote
		{
			get
			{
				return SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText.DesigntimeRolesNote;
			}
		}

		protected override AuthorizedActionQualifiedName[] PermissionActions
		{
			get
			{
				// A new array is built on each read, listing SetDesignTimePermissions before View.
				return new AuthorizedActionQualifiedName[]
				{
					WorkflowDesignTimeAuthorizedActions.SetDesignTimePermissions,
					WorkflowDesignTimeAuthorizedActions.View,
				};
			}
		}
		#endregion

		#region Asp.Net

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			this.RolesPlaceholder.Controls.Add(this.Roles);
		}

		#endregion
	}
}
