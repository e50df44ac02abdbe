/*
 * Base for pages that work on one entity query, named by the queryPath parameter as
 * "namespace/query". The path is split into a namespace and a query name, both cached in
 * ViewState. The query is looked up in the namespace's container, preferring one named with a
 * "View" suffix when it exists, and its table id feeds the permission check. In PreInit the user's
 * table permission is computed and compared with the page's minimum, and a permission below it
 * transfers to the error page.
 */
using System;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Range;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class EntityQueryPage : AdministrationPage
    {
        private EntityQuery entityQuery;
        private Guid tableId;
        private TablePermissionAccess permission;

        public virtual string QueryPath
        {
            get { return Request.QueryString["queryPath"]; }
        }

        protected internal EntityNamespace EntityNamespace
        {
            get 
            {
                // For example, queryPath "User/Employees" stores the namespace produced from
                // "User" by the type's explicit conversion from string. An empty queryPath leaves
                // the entry unset.
                if (ViewState["EntityNamespace"] == null && !String.IsNullOrEmpty(QueryPath))
                {
                    EntityNamespace entityNameSpace = (EntityNamespace)QueryPath.Split('/')[0];
                    ViewState.Set<EntityNamespace>("EntityNamespace", entityNameSpace);
                }
                return ViewState.Get<EntityNamespace>("EntityNamespace");
            }
        }

        /// <summary>
        /// Cached in a field for the request. HasView is checked first, so for "User/Employees" the
        /// query "EmployeesView" is used when the container has it, and "Employees" otherwise.
        /// </summary>
        protected internal EntityQuery EntityQuery
        {
            get
            {
                if (entityQuery == null)
                {
                    EntityNamespace entityNameSpace = EntityNamespace;
                    IEntityModelWorkspace entityModelWorkspace = Engine.GetService<IEntityModelWorkspace>();
                    EntityContainer container = entityModelWorkspace.GetContainer(entityNameSpace);
                    entityQuery = container.GetQuery(HasView ? QueryViewName : QueryName);
                }
                return entityQuery; 
            }
        }

        protected internal string QueryName
        {
            get
            {
                // A path without "/" leaves QueryName null, and QueryViewName then becomes just
                // "View".
                if (ViewState["QueryName"]== null && !String.IsNullOrEmpty(QueryPath) && QueryPath.Contains("/"))
                {
                    string queryName = QueryPath.Split('/')[1];
                    ViewState.Set<string>("QueryName", queryName);
                }
                return ViewState.Get<string>("QueryName"); 
            }
        }

        protected internal string QueryViewName
        {
            get { return QueryName + "View"; }
        } 

        public virtual Guid TableId
        {
            get
            {
                // Guid.Empty marks the id as not yet computed, so if GetTableId returns Guid.Empty
                // the lookup repeats on each access.
                if (tableId == Guid.Empty)
                {
                    tableId = EntityQueryUtil.GetTableId(EntityQuery);
                }
                return tableId; 
            }
        } 

        protected internal TablePermissionAccess Permission
        {
            get { return permission; } 
        }

        protected internal bool IsUserTable 
        {
            get { return EntityNamespace.IsUserNamespace(); } 
        }

        protected internal bool IsSystemTable 
        {
            get { return EntityNamespace.IsSystemNamespace(); } 
        }

        /// <summary>
        /// Not cached; every call asks the workspace for the container and the view query again.
        /// </summary>
        protected internal bool HasView
        {
            get
            {
                EntityNamespace entityNameSpace = EntityNamespace;
                IEntityModelWorkspace entityModelWorkspace = Engine.GetService<IEntityModelWorkspace>();
                EntityContainer container = entityModelWorkspace.GetContainer(entityNameSpace);
                return (container.GetQuery(QueryViewName) != null);
            }
        }

        protected virtual TablePermissionAccess MinimumPermissionsRequired
        {
            get { return SelleZo.Sequence.Security.TablePermissionAccess.Write; }
        }

        /// <summary>
        /// When this is true, only administrators pass and Permission is not compared with the
        /// minimum.
        /// </summary>
        protected virtual bool AccessibleOnlyAdministrator
        {
            get { return false; }
        }

        /// <summary>
        /// Permission is computed in PreInit for a signed-in user (None without one), so it is
        /// ready for OnInit and OnLoad in derived pages.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (CurrentUser != null)
            {
                //get access permission
                permission = GetAccessPermission();
                // The comparison uses the enum's underlying values.
                if ((AccessibleOnlyAdministrator && !CurrentUser.IsAdministrator) ||
                    (!AccessibleOnlyAdministrator && Permission < MinimumPermissionsRequired))
                {
                    RedirectToErrorPageWhenNoSufficientPermissions();
                }
            }
        }

        protected virtual void RedirectToErrorPageWhenNoSufficientPermissions()
        {
            string pagePath = System.Web.VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx");
            // For example, QueryName "Employees" with the default Write minimum gives "...to
            // update the table 'Employees'."; a Read minimum gives "view and update" instead.
            string message = String.Format("You don't have sufficient permissions to {1} the table '{0}'.", QueryName, (MinimumPermissionsRequired == TablePermissionAccess.Read) ? "view and update" : "update");
            Server.Transfer(pagePath + "?errorMessage=" + Server.UrlEncode(message));
        }

        /// <summary>
        /// Only the system and user namespaces can grant anything; other namespaces yield None and
        /// so fail the default Write minimum. Administrators, and developers on user tables, get
        /// Write without asking the authorization service.
        /// </summary>
        protected virtual TablePermissionAccess GetAccessPermission()
        {
            TablePermissionAccess permission = TablePermissionAccess.None;

            if (IsSystemTable || IsUserTable)
            {
                if (CurrentUser.IsAdministrator || (IsUserTable && CurrentUser.IsDeveloper))
                {
                    permission = TablePermissionAccess.Write;
                }
                else 
                {
                    permission = AuthorizationService.GetTablePermission(CurrentUser.UserId, TableId);
                }
            }
            return permission;
        }
    }
}
