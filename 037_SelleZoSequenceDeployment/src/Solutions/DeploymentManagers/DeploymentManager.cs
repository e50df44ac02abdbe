/*
 * An abstract base for the deployment managers, which export their own content into a deployment
 * package and import it back again. Each concrete manager implements Export and Import and reports
 * its progress through the protected On... methods. Those methods raise whole-run events (started
 * and completed) and per-item events. The constructor stores the SolutionDeploymentService shared
 * with subclasses and then calls the virtual Init hook. CountProcessedItems is the running total
 * that subclasses place into the event arguments.
 */
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    /// <summary>
    /// Base class for the Deployment managers, abstract.
    /// </summary>
    internal abstract class DeploymentManager
    {
        /// <summary>
        /// These events cover a whole export or import run. Subclasses raise the Started event
        /// before doing any work and the Completed event afterwards, both on success and on
        /// failure, with the Status and Error set to match.
        /// </summary>
        internal event EventHandler<DeploymentProcessManagerEventArgs> ExportStarted;
        internal event EventHandler<DeploymentProcessManagerEventArgs> ExportCompleted;
        internal event EventHandler<DeploymentProcessManagerEventArgs> ImportStarted;
        internal event EventHandler<DeploymentProcessManagerEventArgs> ImportCompleted;

        /// <summary>
        /// These events are per item, for managers that process separate items. None of the
        /// managers in this document raise them.
        /// </summary>
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemExporting;
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemExported;
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImported;
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImporting;
        #region Constructor's

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentManager"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal DeploymentManager(SolutionDeploymentService service)
        {
            // The argument is checked before anything is assigned, so a manager never exists with
            // a null Service.
            SelleZo.Sequence.Utility.Guard.ArgumentNotNull("service", service);
            this.Service = service;
            // Init is virtual and runs from the base constructor. An override therefore executes
            // before the body of the derived constructor, and anything that body assigns is still
            // unset when Init runs.
            Init();
        }

        #endregion Constructor's

        #region Manager specific functions

        /// <summary>
        /// Exports the manager's content to the specified package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        internal abstract void Export(DeploymentPackage package, SolutionExportDefinition definition);

        /// <summary>
        /// Imports the manager's content from the specified package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        internal abstract void Import(DeploymentPackage package, SolutionImportDefinition definition);

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        protected SolutionDeploymentService Service
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        internal DeploymentDefinition Definition
        {
            // This is settable from outside and is not assigned by any code in this document.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state of the count process item.
        /// </summary>
        /// <value>
        /// The state of the count process item.
        /// </value>
        protected int CountProcessedItems
        {
            // This is the running total that subclasses report as ItemsProcessedCount. The base
            // class never resets it, so each subclass clears it at the start of a run where
            // needed.
            get;
            set;
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Called when [export started].
        /// </summary>
        protected virtual void OnExportStarted(DeploymentProcessManagerEventArgs e)
        {
            // The null check skips raising the event when no handler is attached. Every On...
            // method below follows the same pattern.
            if (this.ExportStarted != null)
            {
                this.ExportStarted(this, e);
            }
        }

        /// <summary>
        /// Called when [export completed].
        /// </summary>
        protected virtual void OnExportCompleted(DeploymentProcessManagerEventArgs e)
        {
            if (this.ExportCompleted != null)
            {
                this.ExportCompleted(this, e);
            }
        }

        /// <summary>
        /// Called when import started.
        /// </summary>
        /// <param name="e">The EventArgs instance containing the DeploymentProcessManager.</param>
        protected virtual void OnImportStarted(DeploymentProcessManagerEventArgs e)
        {
            if (this.ImportStarted != null)
            {
                this.ImportStarted(this, e);
            }
        }

        /// <summary>
        /// Called when import completed.
        /// </summary>
        /// <param name="e">The EventArgs instance containing the DeploymentProcessManager.</param>
        protected virtual void OnImportCompleted(DeploymentProcessManagerEventArgs e)
        {
            if (this.ImportCompleted != null)
            {
                this.ImportCompleted(this, e);
            }
        }

        #endregion Manager specific functions

        /// <summary>
        /// Called when [item exporting].
        /// </summary>
        protected virtual void OnItemExporting(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemExporting != null)
            {
                this.ItemExporting(this, e);
            }
        }

        /// <summary>
        /// Called when [item exported].
        /// </summary>
        protected virtual void OnItemExported(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemExported != null)
            {
                this.ItemExported(this, e);
            }
        }

        /// <summary>
        /// Called when [item imported].
        /// </summary>
        protected virtual void OnItemImported(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemImported != null)
            {
                this.ItemImported(this, e);
            }
        }

        /// <summary>
        /// Called when [item importing].
        /// </summary>
        protected virtual void OnItemImporting(DeploymentProcessItemEventArgs e)
        {
            if (this.ItemImporting != null)
            {
                this.ItemImporting(this, e);
            }
        }
    }
}
