// Written from its callers (DeploymentService's manager lists): the first commit has no file for
// this manager. INCOMPLETE: the tables that add-record activities write to live in the system database (SQL Server), whose tables no part
// describes here; this manager reports its step and moves nothing yet.
using System;
using System.Xml;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    internal sealed class AddRecordTableDeploymetManager : DeploymentManager
    {
        internal AddRecordTableDeploymetManager(DeploymentService service)
            : base(service)
        {
        }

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
    }
}
