// One of DataStreamDeploymentService's managers: it moves the system tables as the workflow service's
// manager does, in one pass.
using System;
using System.Xml;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.DeploymentManagers;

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
            // Reset before the started event so that a reused manager reports 0 at start rather
            // than the previous run's total.
            CountProcessedItems = 0;

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                // The shared system tables code does the export against the service's engine and
                // returns how many items it wrote, and the completed event reports that number.
                CountProcessedItems = SystemTablesDeploymentManager.ExportSystemTables(Service.Engine, package);
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                // The completed event still fires on failure, with status Failure, the error and
                // the count as it stood, which stays 0 because the count is assigned only when the
                // export returns. The bare throw then rethrows the exception with its original
                // stack.
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                // The tables come from the definition's ObjectsXml through SelectedTables, and the
                // filter table => true keeps every selected table.
                CountProcessedItems = SystemTablesDeploymentManager.ImportSystemTables(Service.Engine, package,
                    SystemTablesDeploymentManager.SelectedTables(package, definition.ObjectsXml), table => true);
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                // As with export, completion is reported as a failure with a count of 0 before the
                // exception is rethrown.
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            // The items list is written from the package's system tables alone.
            SystemTablesDeploymentManager.WriteDeploymentItemsList(writer, package);
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
        {
        }

    }
}
