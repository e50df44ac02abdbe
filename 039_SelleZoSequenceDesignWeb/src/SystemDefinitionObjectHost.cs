/*
 * Acts as the service context for editing the system definition objects of one system table. It
 * forwards service lookups to an inner provider, works out the current user's permission on that
 * table once, and checks that permission before the view and before each add, update or delete.
 * The change operations are carried out by IAdministrationService, and the listing view by the
 * system data manager.
 */
using System;
using System.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Administration;

namespace SelleZo.Sequence.Design.Web
{
    public sealed class SystemDefinitionObjectHost<T> :
        IServiceProviderEx
        where T : ISystemDefinitionObject
    {
        private bool permissionAccessInitialized;
        private IServiceProviderEx serviceProvider;
        /// <summary>
        /// The table id is used both for the permission lookup and for every data and
        /// administration call.
        /// </summary>
        private Guid systemTableId;
        private TablePermissionAccess permissionAccess;

        internal SystemDefinitionObjectHost(Guid systemTableId, IServiceProviderEx serviceProvider)
        {
            this.systemTableId = systemTableId;
            this.serviceProvider = serviceProvider;
        }

        internal Guid SystemTableId
        {
            get { return this.systemTableId; }
        }

        internal IWorkflowEngine Engine
        {
            get
            {
                return this.serviceProvider.GetService<IWorkflowEngine>();
            }
        }

        internal AuthenticatedUser CurrentUser
        {
            // Each read asks the engine again. PermissionAccess reads this up to four times on its
            // first call.
            get { return this.Engine.GetCurrentUserWithCheck(); }
        }

        /// <summary>
        /// Computed on first read and kept for the lifetime of this host. Administrators and
        /// developers get Write without consulting IAuthorizationService, and everyone else gets
        /// the authorization service's permission for this table. The separate flag allows a cached
        /// None to count as computed.
        /// </summary>
        internal TablePermissionAccess PermissionAccess
        {
            get
            {
                if (!permissionAccessInitialized)
                {
                    if (this.CurrentUser.IsAdministrator || this.CurrentUser.IsDeveloper)
                    {
                        this.permissionAccess = TablePermissionAccess.Write;
                    }
                    else
                    {
                        this.permissionAccess = this.GetService<IAuthorizationService>().GetTablePermission(this.CurrentUser.UserId, systemTableId);
                    }
                    this.permissionAccessInitialized = true;
                }
                return this.permissionAccess;
            }
        }

        internal SystemDataManager DataManager
        {
            get
            {
                return this.serviceProvider.GetService<IWorkflowDefinitionService>().DataManager;
            }
        }

        internal IAdministrationService AdministrationService
        {
            get { return this.serviceProvider.GetService<IAdministrationService>(); }
        }

        public U GetService<U>()
        {
            return this.serviceProvider.GetService<U>();
        }

        public object GetService(Type serviceType)
        {
            return this.serviceProvider.GetService(serviceType);
        }

        /// <summary>
        /// Only None is sent to the access-denied page. Any other permission allows viewing.
        /// </summary>
        internal void CheckViewPermissionAccess()
        {
            if (this.PermissionAccess == TablePermissionAccess.None)
            {
                this.serviceProvider.GetService<IUIService>().RedirectToAccessDeniedPage();
            }
        }

        /// <summary>
        /// Anything other than Write, including read-only access, is sent to the access-denied
        /// page.
        /// </summary>
        internal void CheckEditPermissionAccess()
        {
            if (this.PermissionAccess != TablePermissionAccess.Write)
            {
                this.serviceProvider.GetService<IUIService>().RedirectToAccessDeniedPage();
            }
        }

        internal DataView GetView()
        {
            SystemDataManager dataManager = this.DataManager;
            // The view definition registered for this table produces the DataView, using the same
            // data manager and table id.
            return dataManager.GetSystemDefinitionView(this.SystemTableId).GetView(dataManager, this.SystemTableId);
        }

        /// <summary>
        /// Each change method checks edit permission before calling the administration service. The
        /// same pattern holds for update and delete below.
        /// </summary>
        internal void AddSystemDefinitionObject(T definition)
        {
            this.CheckEditPermissionAccess();

            this.AdministrationService.AddSystemDefinition(definition, this.SystemTableId);
        }

        internal void UpdateSystemDefinitionObject(T definition)
        {
            this.CheckEditPermissionAccess();

            this.AdministrationService.UpdateSystemDefinition(definition, this.SystemTableId);
        }

        internal void DeleteSystemDefinitionObject(Guid definitionId)
        {
            this.CheckEditPermissionAccess();

            this.AdministrationService.DeleteSystemDefinition(definitionId, this.SystemTableId);
        }
    }
}
