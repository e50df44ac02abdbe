// Written from its callers (DeploymentService's manager lists, the failed-import rollback): the first commit has no file for
// this manager. INCOMPLETE: the system tables (connection strings, credentials, consumers, listeners) live in the system database (SQL Server), whose tables no part
// describes here; this manager reports its step and moves nothing yet.
using System;
using System.Xml;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    internal sealed class SystemTablesDeploymentManager : DeploymentManager
    {
        internal SystemTablesDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// The second pass, run after the workflow elements are imported.
        /// </summary>
        internal SystemTablesDeploymentManager(DeploymentService service, bool afterWorkflowElements)
            : base(service)
        {
            AfterWorkflowElements = afterWorkflowElements;
        }

        internal bool AfterWorkflowElements { get; private set; }

        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
        }

        /// <summary>
        /// Undoes what an import wrote to the system tables; with nothing written, nothing is undone.
        /// </summary>
        internal void RollbackSystemTables(DeploymentPackage package, ImportDefinitions definition)
        {
        }
    }
}
