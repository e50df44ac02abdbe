/*
 * Abstract base for dashboard deployment managers. Derived classes implement Export and Import
 * against a DeploymentPackage and report progress through five events: export and import
 * completion, item exported, item imported, and item import skipped. The constructor stores the
 * service and then calls the virtual Init hook. CountProcessedItems is protected state that
 * derived classes reset at the start of each Export or Import, increment as they work, and put
 * into the completion event. Each On... method raises its event only when at least one handler is
 * attached.
 */
namespace SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers
{
    using System;
    using SelleZo.Sequence.Security.Utility;

    internal abstract class DashboardDeploymentManager
    {
        protected DashboardDeploymentService Service { get; private set; }

        /// <summary>
        /// Set from outside this class. Per-item events in derived classes copy it into their event
        /// args, while completion events carry the definition passed to Export or Import.
        /// </summary>
        internal DashboardDeploymentDefinition Definition { get; set; }

        protected int CountProcessedItems { get; set; }

        internal DashboardDeploymentManager(DashboardDeploymentService service)
        {
            Guard.ArgumentNotNull("service", service);

            this.Service = service;

            // Init runs from the base constructor, so an override sees derived field initializers
            // but not anything the derived constructor body sets.
            this.Init();
        }

        /// <summary>
        /// Empty hook; override it for setup work that must run during construction.
        /// </summary>
        protected virtual void Init()
        {
        }

        internal event EventHandler<DeploymentProcessManagerEventArgs> ExportCompleted;

        internal event EventHandler<DeploymentProcessManagerEventArgs> ImportCompleted;

        internal event EventHandler<DeploymentProcessItemEventArgs> ItemExported;

        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImported;

        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImportSkipped;

        internal abstract void Export(DeploymentPackage package, DashboardExportDefinition definition);

        internal abstract void Import(DeploymentPackage package, DashboardImportDefinition definition);

        protected virtual void OnExportCompleted(DeploymentProcessManagerEventArgs e)
        {
            // The null check is needed because raising an event with no subscribers would throw
            // NullReferenceException.
            if (this.ExportCompleted != null)
            {
                this.ExportCompleted(this, e);
            }
        }

        protected virtual void OnImportCompleted(DeploymentProcessManagerEventArgs e)
        {
            if (this.ImportCompleted != null)
            {
                this.ImportCompleted(this, e);
            }
        }

        protected virtual void OnItemExported(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemExported != null)
            {
                this.ItemExported(this, e);
            }
        }

        protected virtual void OnItemImported(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemImported != null)
            {
                this.ItemImported(this, e);
            }
        }

        protected virtual void OnItemImportSkipped(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemImportSkipped != null)
            {
                this.ItemImportSkipped(this, e);
            }
        }
    }
}
