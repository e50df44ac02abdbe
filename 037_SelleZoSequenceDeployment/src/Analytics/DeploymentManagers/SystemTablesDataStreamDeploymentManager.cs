// Written from its callers (DataStreamDeploymentService's manager lists): the first commit has no file for
// this manager. INCOMPLETE: the system tables (connection strings, credentials, consumers, listeners) live in the system database (SQL Server), whose tables no part
// describes here; this manager reports its step and moves nothing yet.
using System;
using System.Xml;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Deployment.Analytics;

namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
    internal sealed class SystemTablesDataStreamDeploymentManager : DeploymentManager
    {
        internal SystemTablesDataStreamDeploymentManager(DataStreamDeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
        }

        internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = 0, Definition = definition, Status = DeploymentProcessItemStatus.Success });
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
        {
        }

    }
}
