/*
 * Page working on one entity query named by the queryPath query-string value, in the form
 * namespace/name. Namespace and name are parsed once and kept in view state, and the query comes
 * from that namespace's container, preferring a query named name plus 'View' when one exists. The
 * user's table permission is computed before page init, and IsAccessAllowed compares it with the
 * page's minimum or requires an administrator when AccessibleOnlyAdministrator is set.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Common;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.Constants;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI
{
	public class EntityQueryPage : SequencePage
	{
		private EntityQuery entityQuery;
		/// <summary>
		/// Guid.Empty marks an id that has not been looked up yet.
		/// </summary>
		private Guid tableId = Guid.Empty;
		private TablePermissionAccess permission;

		public virtual string QueryPath
		{
			get
			{
				return Request.QueryString["queryPath"];
			}
		}

		protected EntityNamespace EntityNamespace
		{
			get
			{
				// The parsed namespace is kept in view state, so postbacks keep it even without
				// the query string.
				if (this.ViewState["EntityNamespace"] == null && !string.IsNullOrEmpty(this.QueryPath))
				{
					// The first path segment is converted to EntityNamespace; for 'ns/Orders' that
					// is 'ns'.
					var entityNamespace = (EntityNamespace)QueryPath.Split('/')[0];
					this.ViewState.Set<EntityNamespace>("EntityNamespace", entityNamespace);
				}

				return this.ViewState.Get<EntityNamespace>("EntityNamespace");
			}
		}

		protected EntityQuery EntityQuery
		{
			get
			{
				if (entityQuery == null)
				{
					var entityNamespace = this.EntityNamespace;
					var container = this.Engine.GetService<IEntityModelWorkspace>().GetContainer(entityNamespace);
					// For queryPath 'ns/Orders' this loads 'OrdersView' when that query exists,
					// otherwise 'Orders'.
					entityQuery = container.GetQuery(this.HasView == true ? this.QueryViewName : this.QueryName);
				}

				return entityQuery;
			}
		}

		protected string QueryName
		{
			get
			{
				// A path without a slash leaves QueryName null.
				if (this.ViewState["QueryName"] == null && !string.IsNullOrEmpty(this.QueryPath) && this.QueryPath.Contains("/"))
				{
					var name = this.QueryPath.Split('/')[1];
					this.ViewState.Set<string>("QueryName", name);
				}

				return this.ViewState.Get<string>("QueryName");
			}
		}

		protected string QueryViewName
		{
			get
			{
				return this.QueryName + "View";
			}
		}

		public Guid TableId
		{
			get
			{
				// Cached in a field for the current request only, not in view state.
				if (tableId == Guid.Empty)
				{
					tableId = EntityQueryUtil.GetTableId(EntityQuery);
				}

				return tableId;
			}
		}

		protected internal TablePermissionAccess Permission
		{
			get
			{
				return permission;
			}
		}

		protected bool IsUserTable
		{
			get
			{
				var entityNamespace = this.EntityNamespace;

				return entityNamespace.IsUserNamespace();
			}
		}

		protected bool IsSystemTable
		{
			get
			{
				var entityNamespace = this.EntityNamespace;

				return entityNamespace.IsSystemNamespace();
			}
		}

		protected bool HasView
		{
			get
			{
				var entityNamespace = this.EntityNamespace;
				var container = this.Engine.GetService<IEntityModelWorkspace>().GetContainer(entityNamespace);

				return container.GetQuery(this.QueryViewName) != null;
			}
		}

		protected virtual TablePermissionAccess MinimumPermissionsRequired
		{
			get { return TablePermissionAccess.Write; }
		}

		protected virtual bool AccessibleOnlyAdministrator { get { return false; } }

		protected override void OnPreInit(EventArgs e)
		{
			// Filled before base.OnPreInit runs, so Permission is already set for any later access
			// check.
			this.permission = this.GetAccessPermission();

			base.OnPreInit(e);
		}

		protected override bool IsAccessAllowed()
		{
			// Administrator-only pages ignore table permission; other pages need Permission of at
			// least MinimumPermissionsRequired, by the enum's order, with Write as the default.
			if ((AccessibleOnlyAdministrator && !this.CurrentUser.IsAdministrator)
				|| (!AccessibleOnlyAdministrator && Permission < MinimumPermissionsRequired)
				)
				return false;

			return true;
		}

		protected override string GetPermissionViolationMessage()
		{
			// A Read minimum gives 'view and update', any other minimum gives 'update'; the table
			// is named by QueryName.
			return string.Format("You don't have sufficient permissions to {1} the table '{0}'.", this.QueryName, this.MinimumPermissionsRequired == TablePermissionAccess.Read ? "view and update" : "update");
		}

		protected virtual TablePermissionAccess GetAccessPermission()
		{
			var permission = TablePermissionAccess.None;

			// Tables outside the system and user namespaces keep None, which is below the default
			// Write minimum.
			if (this.IsSystemTable || this.IsUserTable)
			{
				// Administrators get Write on both kinds of table and developers only on user
				// tables; everyone else is looked up by user id and TableId.
				if (this.CurrentUser.IsAdministrator || (this.IsUserTable && this.CurrentUser.IsDeveloper))
				{
					permission = TablePermissionAccess.Write;
				}
				else
				{
					permission = this.GetService<IAuthorizationService>().GetTablePermission(this.CurrentUser.UserId, TableId);
				}
			}

			return permission;
		}
	}
}
