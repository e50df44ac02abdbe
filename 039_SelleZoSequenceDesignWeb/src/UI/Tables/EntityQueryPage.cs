using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using System;
using System.Security.Permissions;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Permissions;
using SelleZo.Sequence.Web.Util;
using AspNetPage = System.Web.UI.Page;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class EntityQueryPage : AdministrationPage
    {
        /// <summary>
        /// Gets the queryPath from the <see cref="System.Web.HttpRequest.QueryString"/>.
        /// </summary>
        /// <value>The queryPath from the <see cref="System.Web.HttpRequest.QueryString"/>.</value>
        public virtual String QueryPath
        {
            get { return Request.QueryString["queryPath"]; }
        }

        /// <summary>
        /// Gets the <see cref="EntityNamespace"/> object embedded in the <see cref="QueryPath"/> property.
        /// </summary>
        protected internal EntityNamespace EntityNamespace
        {
            get
            {
                // The namespace is parsed once and kept in view state, so later postbacks reuse it
                // even if the query string changes.
                if (ViewState["EntityNamespace"] == null && !String.IsNullOrEmpty(QueryPath))
                {
                    // The path is "namespace/query"; the first segment is cast to EntityNamespace,
                    // for example "ns/Orders" gives "ns".
                    var queryPathToken = QueryPath.Split(new[] { '/' });
                    var entityNamespace = (EntityNamespace)queryPathToken[0];

                    ViewState.Set<EntityNamespace>("EntityNamespace", entityNamespace);
                }

                return ViewState.Get<EntityNamespace>("EntityNamespace");
            }
        }

        private EntityQuery entityQuery;
        /// <summary>
        /// Gets the <see cref="EntityQuery"/>.
        /// </summary>
        /// <value>The <see cref="EntityQuery"/>.</value>
        protected internal EntityQuery EntityQuery
        {
            get
            {
                // Resolved once per request; the view query is preferred when one exists.
                if (entityQuery is null)
                {
                    var entityNamespace = EntityNamespace;
                    var container = Engine.GetService<IEntityModelWorkspace>().GetContainer(entityNamespace);

                    entityQuery = container.GetQuery(HasView ? QueryViewName : QueryName);
                }

                return entityQuery;
            }
        }

        /// <summary>
        /// Gets the QueryName embedded in the <see cref="QueryPath"/> property.
        /// </summary>
        protected internal String QueryName
        {
            get
            {
                // Needs a slash; without one QueryName stays null and QueryViewName becomes just
                // "View".
                if (ViewState["QueryName"] == null && !String.IsNullOrEmpty(QueryPath) && QueryPath.Contains("/"))
                {
                    var queryPathToken = QueryPath.Split(new[] { '/' });
                    var queryName = queryPathToken[1];

                    ViewState.Set<String>("QueryName", queryName);
                }

                return ViewState.Get<String>("QueryName");
            }
        }

        /// <summary>
        /// Gets the QueryViewName embedded in the <see cref="QueryPath"/> property.
        /// </summary>
        protected internal String QueryViewName
        {
            get
            {
                // For example QueryName "Orders" gives "OrdersView".
                return QueryName + "View";
            }
        }

        private Guid tableId;
        /// <summary>
        /// Gets the table Id determined from the <see cref="EntityQuery"/>.
        /// </summary>
        /// <value>The table Id.</value>
        public virtual Guid TableId
        {
            get
            {
                // Guid.Empty marks "not yet looked up", so a table whose id is empty is looked up
                // on every read.
                if (tableId == Guid.Empty)
                {
                    tableId = EntityQueryUtil.GetTableId(EntityQuery);
                }

                return tableId;
            }
        }

        private TablePermissionAccess permission;
        /// <summary>
        /// Gets the desired objects's permissions.
        /// </summary>
        protected internal TablePermissionAccess Permission
        {
            get { return permission; }
        }

        /// <summary>
        /// Gets a value indicating if this <see cref="EntityNamespace"/> is user.
        /// </summary>
        /// <value><c>true</c> if namespace belongs to user; otherwise, <c>false</c>.</value>
        protected internal Boolean IsUserTable
        {
            get
            {
                return EntityNamespace.IsUserNamespace();
            }
        }

        /// <summary>
        /// Gets a value indicating if this <see cref="EntityNamespace"/> is system.
        /// </summary>
        /// <value><c>true</c> if namespace belongs to system; otherwise, <c>false</c>.</value>
        protected internal Boolean IsSystemTable
        {
            get
            {
                return EntityNamespace.IsSystemNamespace();
            }
        }

        /// <summary>
        /// Gets a value indicating whether QueryViewName.Attributes["HasView"] is true.
        /// </summary>
        /// <value>
        ///     <c>true</c> if entityQuery has attribute HasView with value true; otherwise, <c>false</c>.
        /// </value>
        protected internal Boolean HasView
        {
            get
            {
                // Not cached: each read asks the workspace for the view query again.
                var entityNamespace = EntityNamespace;
                var container = Engine.GetService<IEntityModelWorkspace>().GetContainer(entityNamespace);

                return container.GetQuery(QueryViewName) != null;
            }
        }

        /// <summary>
        /// Pages needing less than write access override this; the violation message below depends
        /// on it.
        /// </summary>
        protected virtual TablePermissionAccess MinimumPermissionsRequired
        {
            get { return TablePermissionAccess.Write; }
        }

        #region Overridden

        #region Overridden - AspNetPage

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RegisterJavascriptVariables();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            SetStyles();
        }
    
        #endregion Overridden - AspNetPage

        #region Overridden - BaseControl

        protected override void OnPreInit(EventArgs e)
        {
            // Permission is computed before base PreInit so it is already set when access is
            // checked.
            permission = GetAccessPermission();
            base.OnPreInit(e);
        }

        #endregion Overridden - BaseControl

        #region Overridden - SequenceServicesPage

        protected override Boolean IsAccessAllowed()
        {
            // Relies on the ordering of TablePermissionAccess values, so None stays below Write.
            return IsLoggedIn() && Permission >= MinimumPermissionsRequired;
        }

        protected override String GetPermissionViolationMessage()
        {
            // Argument {1} holds the action and {0} the table name, so the order of the format
            // arguments matters.
            return String.Format("You don't have sufficient permissions to {1} the table '{0}'.", QueryName, MinimumPermissionsRequired == TablePermissionAccess.Read ? "view and update" : "update");
        }

        #endregion Overridden - SequenceServicesPage

        #endregion Overridden

        #region Virtual methods

        protected virtual void SetStyles()
        {
        }

        protected virtual void RegisterJavascriptVariables()
        {
        
        }

        /// <summary>
        /// Namespaces that are neither system nor user always get None, which fails the default
        /// minimum.
        /// </summary>
        protected virtual TablePermissionAccess GetAccessPermission()
        {
            TablePermissionAccess permission = TablePermissionAccess.None;

            if (IsSystemTable || IsUserTable)
            {
                var authenticatedUser = CurrentUser;

                // Administrators get write on every table; developers only on user tables.
                // Everyone else gets the stored table permission.
                if (authenticatedUser.IsAdministrator || (IsUserTable && authenticatedUser.IsDeveloper))
                {
                    permission = TablePermissionAccess.Write;
                }
                else
                {
                    permission = AuthorizationService.GetTablePermission(authenticatedUser.UserId, TableId);
                }
            }

            return permission;
        }

        #endregion
    }
}
