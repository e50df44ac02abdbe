// The implementation of IDashboardDeploymentService. The dashboard managers (product version, database
// objects, tables, dashboard filter forms) do the work; the data provider holds the stored packages, like
// the workflow and solution deployment services.
namespace SelleZo.Sequence.Deployment.Dashboard
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Transactions;
    using SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers;
    using SelleZo.Sequence.Deployment.Dashboard.Providers;
    using SelleZo.Sequence.Deployment.Utility;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Runs dashboard export and import as a fixed sequence of managers over one DeploymentPackage
    /// and traces each manager's and each item's outcome. It also forwards package storage and
    /// catalog queries to the engine's dashboard deployment data provider.
    /// </summary>
    public sealed class DashboardDeploymentService : WorkflowEngineService, IDashboardDeploymentService, IDashboardDeploymentServiceInternal
    {
        /// <summary>
        /// In seconds. It is the lower bound for the import transaction timeout and applies even
        /// when the database command timeout is shorter.
        /// </summary>
        internal static readonly double MinImportTimeOut = 600;

        /// <summary>
        /// Builds a fresh set of managers on every call, each bound to the same definition and
        /// wired to this service's trace handlers.
        /// </summary>
        private DashboardDeploymentManager[] CreateDeploymentManagers(DashboardDeploymentDefinition definition)
        {
            // NOTE: the order of the managers is the order in which they run.
            DashboardDeploymentManager[] managers = new DashboardDeploymentManager[]
            {
                // As in the other services: the product version first, the data models and
                // database objects before the workflow elements (the filters' forms) that use them.
                new ProductVersionDashboardDeploymentManager(this) { Definition = definition },
                new DatabaseObjectsDashboardDeploymentManager(this) { Definition = definition },
                new WorkflowElementsDashboardDeploymentManager(this) { Definition = definition },
                new TablesDashboardDeploymentManager(this) { Definition = definition }
            };

            foreach (DashboardDeploymentManager manager in managers)
            {
                // Started events are not subscribed, so only completions and per-item outcomes
                // reach the design-time trace.
                manager.ExportCompleted += DashboardDeploymentService_Completed;
                manager.ImportCompleted += DashboardDeploymentService_Completed;
                manager.ItemExported += DashboardDeploymentService_Item;
                manager.ItemImported += DashboardDeploymentService_Item;
                // Skipped items use the same handler and are traced as information unless their
                // status is Failure.
                manager.ItemImportSkipped += DashboardDeploymentService_Item;
            }

            return managers;
        }

        private void DashboardDeploymentService_Completed(object sender, DeploymentProcessManagerEventArgs e)
        {
            // The sender is the manager, so its type name tells which step ran, e.g.
            // "TablesDashboardDeploymentManager has completed, 12 item(s).".
            if (e.Status == DeploymentProcessItemStatus.Failure)
                DiagnosticUtility.Designtime.TraceException(string.Format("{0} has failed.", sender.GetType().Name), e.Error);
            else
                DiagnosticUtility.Designtime.TraceInformation("{0} has completed, {1} item(s).", sender.GetType().Name, e.ItemsProcessedCount);
        }

        private void DashboardDeploymentService_Item(object sender, DeploymentProcessItemEventArgs e)
        {
            // A custom message replaces the default "type name: status." text.
            string message = string.IsNullOrEmpty(e.CustomMessage) ? string.Format("{0} {1}: {2}.", e.ItemType, e.ItemName, e.Status) : e.CustomMessage;

            if (e.Status == DeploymentProcessItemStatus.Failure)
                DiagnosticUtility.Designtime.TraceException(message, e.Error);
            else
                DiagnosticUtility.Designtime.TraceInformation(message);
        }

        public DashboardDeploymentDefinition CreateImportDefinitions(byte[] package, bool overwrite, string sharedResourcesPath)
        {
            Guard.ArgumentNotNull("package", package);

            DashboardImportDefinition definition = new DashboardImportDefinition(package, sharedResourcesPath, overwrite);
            // The log goes under sharedResourcesPath\ImportLogs and is named by local time to the
            // minute, so two imports started in the same minute get the same file name.
            definition.CreateTraceLog(Path.Combine(sharedResourcesPath, string.Format("ImportLogs\\Dashboard_{0:yyyy_MM_dd_HH_mm}.svclog", DateTime.Now)));

            return definition;
        }

        public DashboardDeploymentDefinition CreateExportDefinitions(string packagePath, string sharedResourcesPath, DashboardDeploymentItemCollection items)
        {
            DashboardExportDefinition definition = new DashboardExportDefinition(packagePath, sharedResourcesPath, items);
            // Export logs follow the same naming under ExportLogs.
            definition.CreateTraceLog(Path.Combine(sharedResourcesPath, string.Format("ExportLogs\\Dashboard_{0:yyyy_MM_dd_HH_mm}.svclog", DateTime.Now)));

            return definition;
        }

        public byte[] Export(DashboardDeploymentDefinition definition)
        {
            // Only a DashboardExportDefinition is accepted, and a null definition also fails this
            // check and raises the deployment exception.
            DashboardExportDefinition exportDefinition = definition as DashboardExportDefinition;

            if (exportDefinition == null)
                throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definition should be of type {0}.", typeof(DashboardExportDefinition).Name));

            DashboardDeploymentManager[] managers = CreateDeploymentManagers(definition);

            using (DeploymentScope traceScope = new DeploymentScope(exportDefinition.LogFile))
            {
                try
                {
                    // Any earlier file at the package path is deleted before a new package is
                    // created on that path.
                    if (File.Exists(definition.PackagePath))
                        File.Delete(definition.PackagePath);

                    using (DeploymentPackage package = new DeploymentPackage(definition.PackagePath, false))
                    {
                        // Managers export into the same package in array order. An exception from
                        // one stops the rest and propagates once the definition is disposed.
                        foreach (DashboardDeploymentManager manager in managers)
                        {
                            manager.Export(package, exportDefinition);
                        }

                        // The bytes are taken while the package is still open, before its using
                        // block disposes it.
                        return package.ToByteArray();
                    }
                }
                finally
                {
                    // Disposed on success and failure alike, while still inside the trace scope.
                    exportDefinition.Dispose();
                }
            }
        }

        public void Import(DashboardDeploymentDefinition definition)
        {
            // A null definition, or one of another type, fails this cast and raises the deployment
            // exception.
            DashboardImportDefinition importDefinition = definition as DashboardImportDefinition;

            if (importDefinition == null)
                throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definition should be of type {0}.", typeof(DashboardImportDefinition).Name));

            DashboardDeploymentManager[] managers = CreateDeploymentManagers(definition);

            using (DeploymentScope traceScope = new DeploymentScope(importDefinition.LogFile))
            {
                try
                {
                    using (DeploymentPackage package = new DeploymentPackage(importDefinition.Package, true))
                    {
                        // For example, a 30-second command timeout still gives 600 seconds, while
                        // a 900-second one gives 900.
                        TimeSpan timeout = TimeSpan.FromSeconds(Math.Max(MinImportTimeOut, ConfigUtil.GetDatabase().CommandTimeout));

                        // All managers import in one transaction: a failure rolls back what the others wrote.
                        using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, timeout))
                        {
                            foreach (DashboardDeploymentManager manager in managers)
                            {
                                manager.Import(package, importDefinition);
                            }

                            // Reached only when every manager has returned. An exception skips it,
                            // and leaving the scope uncompleted aborts the transaction.
                            scope.Complete();
                        }
                    }
                }
                finally
                {
                    // Disposed whether the import committed or failed.
                    importDefinition.Dispose();
                }
            }
        }

        public StringCollection GetDashboardDeploymentItemTypes()
        {
            // This query and the ones below resolve the provider on each call through
            // GetDataProviderWithCheck and return its result unchanged.
            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().GetDashboardDeploymentItemTypes();
        }

        public DashboardDeploymentItemCollection GetStoredProcedures()
        {
            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().GetStoredProcedures();
        }

        public IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item)
        {
            // Only this query checks its argument before it reaches the provider.
            Guard.ArgumentNotNull("item", item);

            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().GetItemDependencies(item);
        }

        public byte[] GetDashboardDeploymentPackage(Guid id, out string contentType)
        {
            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().GetDashboardDeploymentPackage(id, out contentType);
        }

        public void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType)
        {
            Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().AddDashboardDeploymentPackage(id, package, contentType);
        }

        public DashboardDeploymentItem GetStoredProcedure(string storedProcedure)
        {
            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProvider>().GetStoredProcedure(storedProcedure);
        }

        /// <summary>
        /// Implemented explicitly, so it can be called only through
        /// IDashboardDeploymentServiceInternal, and it goes to the internal provider interface.
        /// </summary>
        StringCollection IDashboardDeploymentServiceInternal.ScriptStoredProcedure(string storedProcedure)
        {
            return Engine.GetDataProviderWithCheck<IDashboardDeploymentDataProviderInternal>().ScriptStoredProcedure(storedProcedure);
        }
    }
}
