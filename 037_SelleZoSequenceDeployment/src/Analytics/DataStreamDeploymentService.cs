/*
 * Exports and imports data streams as deployment packages and answers questions about those
 * packages. Export and Import build six deployment managers in a fixed order, hook their progress
 * events to tracing handlers, and run each manager against one DeploymentPackage inside a
 * DeploymentScope opened on the definition's log file. Import also checks the import type against
 * whether the data stream already exists, then runs all managers in one transaction.
 * CreateImportDefinitions and CreateExportDefinitions build the definitions those calls consume,
 * reading the data stream id and name from the package's workflow elements file. Validate runs a
 * package check and then, in ascending order, the validator types that
 * RegisterDeploymentValidators must first load from an embedded XML resource; the version members
 * forward to the deployment data provider.
 */
namespace SelleZo.Sequence.Deployment.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Text;
    using System.Transactions;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.DataStreams;
    using SelleZo.Sequence.DataStreams.Runtime;
    using SelleZo.Sequence.Deployment.Analytics.ComponentModel.Validation;
    using SelleZo.Sequence.Deployment.Analytics.DeploymentManagers;
    using SelleZo.Sequence.Deployment.Analytics.Providers;
    using SelleZo.Sequence.Deployment.ComponentModel;
    using SelleZo.Sequence.Deployment.ComponentModel.Validation;
    using SelleZo.Sequence.Deployment.Serialization;
    using SelleZo.Sequence.Deployment.Utility;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Net;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Serialization;
    using XmlWorkflowElementSerializer = SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Export and Import build fresh managers on every call, so the only per-instance state is the
    /// validator registry that RegisterDeploymentValidators fills and Validate reads.
    /// </summary>
    public sealed class DataStreamDeploymentService : WorkflowEngineService, IDataStreamDeploymentService, IDataStreamDeploymentServiceInternal
    {
        /// <summary>
        /// Caps the sanitized data stream name used in log file names; MakeValidFileName stops
        /// appending once its builder reaches this many characters.
        /// </summary>
        internal const int MaxLogFileNameLength = 100;
        /// <summary>
        /// Lower bound, in seconds, for the import transaction timeout; Import takes the larger of
        /// this and the database command timeout.
        /// </summary>
        internal static readonly double MinImportTimeOut = 600.0;
        /// <summary>
        /// Static, so RegisterDeploymentValidators calls on every instance serialize on this one
        /// lock, even though each instance has its own caches.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Validator types keyed by their order attribute; the sorted keys make Validate run them
        /// in ascending order. A different validator whose order is already present makes
        /// SortedList.Add throw ArgumentException.
        /// </summary>
        private SortedList<int, Type> validatorsCache;
        /// <summary>
        /// Used as a set of validator types already registered, so loading the same resource a
        /// second time adds nothing.
        /// </summary>
        private Dictionary<Type, Type> distinctsValidators;

        public DataStreamDeploymentService()
        {
            this.validatorsCache = new SortedList<int, Type>();
            this.distinctsValidators = new Dictionary<Type, Type>();
        }

        #region Service's Private Methods

        /// <summary>
        /// Managers built here get no definition and no trace handlers; GetObjectsListFromPackage
        /// uses them only to list package contents, so listing writes no trace output.
        /// </summary>
        private DeploymentManager[] CreateDeploymentManagers()
        {
            DeploymentManager[] managers =
                {
                    new DatabaseObjectsWithDependenciesDataStreamDeploymentManager(this),
                    new SystemSettingsDataStreamDeploymentManager(this),
                    new SystemTablesDataStreamDeploymentManager(this),
                    new ProductVersionDataStreamDeploymentManager(this),
                    new DataModelsDataStreamDeploymentManager(this),
                    new WorkflowElementsDataStreamDeploymentManager(this)
                };

            return managers;
        }

        /// <summary>
        /// Builds the same six managers in the same order as the parameterless overload, each bound
        /// to the definition; Export and Import run them in this array order, so database objects
        /// come first and workflow elements last.
        /// </summary>
        private DeploymentManager[] CreateDeploymentManagers(DataStreamDeploymentDefinition definition)
        {
            DeploymentManager[] managers =
                {
                    new DatabaseObjectsWithDependenciesDataStreamDeploymentManager(this) { Definition = definition },
                    new SystemSettingsDataStreamDeploymentManager(this) { Definition = definition },
                    new SystemTablesDataStreamDeploymentManager(this) { Definition = definition },
                    new ProductVersionDataStreamDeploymentManager(this) { Definition = definition },
                    new DataModelsDataStreamDeploymentManager(this) { Definition = definition },
                    new WorkflowElementsDataStreamDeploymentManager(this) { Definition = definition }
                };

            // Every manager-level and item-level event is routed to the handlers below, so the
            // progress of an export or import is written through DiagnosticUtility.Designtime.
            for (int i = 0; i < managers.Length; i++)
            {
                managers[i].ExportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(this.DeploymentService_ExportStarted);
                managers[i].ExportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(this.DeploymentService_ExportCompleted);
                managers[i].ImportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(this.DeploymentService_ImportStarted);
                managers[i].ImportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(this.DeploymentService_ImportCompleted);
                managers[i].ItemExporting += new EventHandler<DeploymentProcessItemEventArgs>(this.DeploymentService_ItemExporting);
                managers[i].ItemExported += new EventHandler<DeploymentProcessItemEventArgs>(this.DeploymentService_ItemExported);
                managers[i].ItemImporting += new EventHandler<DeploymentProcessItemEventArgs>(this.DeploymentService_ItemImporting);
                managers[i].ItemImported += new EventHandler<DeploymentProcessItemEventArgs>(this.DeploymentService_ItemImported);
            }

            return managers;
        }

        /// <summary>
        /// Success is traced as information, Failure as an exception carrying e.Error, and Warning
        /// as a warning; a non-empty CustomMessage replaces the default text. Any other status is
        /// not traced.
        /// </summary>
        private void DeploymentService_ItemImported(object sender, DeploymentProcessItemEventArgs e)
        {
            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    {
                        if (string.IsNullOrEmpty(e.CustomMessage))
                        {
                            DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} was successfully completed.", e.ItemName, e.ItemType);
                        }
                        else
                        {
                            DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
                        }

                        break;
                    }

                case DeploymentProcessItemStatus.Failure:
                    {
                        if (string.IsNullOrEmpty(e.CustomMessage))
                        {
                            DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
                        }
                        else
                        {
                            DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
                        }

                        break;
                    }

                case DeploymentProcessItemStatus.Warning:
                    {
                        if (string.IsNullOrEmpty(e.CustomMessage))
                        {
                            DiagnosticUtility.Designtime.TraceWarning(string.Format("Error occured during the import of {0} {1}.", e.ItemName, e.ItemType), e.Error);
                        }
                        else
                        {
                            DiagnosticUtility.Designtime.TraceWarning(e.CustomMessage, e.Error);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// A non-empty CustomMessage replaces the default start text.
        /// </summary>
        private void DeploymentService_ItemImporting(object sender, DeploymentProcessItemEventArgs e)
        {
            if (string.IsNullOrEmpty(e.CustomMessage))
            {
                DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} has started.", e.ItemName, e.ItemType);
            }
            else
            {
                DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
            }
        }

        /// <summary>
        /// Unlike the import handler there is no Warning case, so an export item reported with
        /// Warning status is not traced.
        /// </summary>
        private void DeploymentService_ItemExported(object sender, DeploymentProcessItemEventArgs e)
        {
            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    {
                        if (string.IsNullOrEmpty(e.CustomMessage))
                        {
                            DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} was successfully completed.", e.ItemName, e.ItemType);
                        }
                        else
                        {
                            DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
                        }

                        break;
                    }

                case DeploymentProcessItemStatus.Failure:
                    {
                        if (string.IsNullOrEmpty(e.CustomMessage))
                        {
                            DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
                        }
                        else
                        {
                            DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
                        }

                        break;
                    }
            }
        }

        private void DeploymentService_ItemExporting(object sender, DeploymentProcessItemEventArgs e)
        {
            if (string.IsNullOrEmpty(e.CustomMessage))
            {
                DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} has started.", e.ItemName, e.ItemType);
            }
            else
            {
                DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
            }
        }

        /// <summary>
        /// The manager that raised the event supplies the object kind named in the message; only
        /// Success and Failure produce a trace.
        /// </summary>
        private void DeploymentService_ImportCompleted(object sender, DeploymentProcessManagerEventArgs e)
        {
            var objectImportedExportedType = GetImportedExportedObjectType((DeploymentManager)sender);

            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    {
                        DiagnosticUtility.Designtime.TraceInformation("Import of {0} was successfully completed.", objectImportedExportedType);
                        break;
                    }

                case DeploymentProcessItemStatus.Failure:
                    {
                        DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} has failed.", objectImportedExportedType), e.Error);
                        break;
                    }
            }
        }

        private void DeploymentService_ImportStarted(object sender, DeploymentProcessManagerEventArgs e)
        {
            var objectImportedExportedType = GetImportedExportedObjectType((DeploymentManager)sender);

            DiagnosticUtility.Designtime.TraceInformation("Import of {0} has started.", objectImportedExportedType);
        }

        private void DeploymentService_ExportCompleted(object sender, DeploymentProcessManagerEventArgs e)
        {
            var objectImportedExportedType = GetImportedExportedObjectType((DeploymentManager)sender);

            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    {
                        DiagnosticUtility.Designtime.TraceInformation("Export of {0} was successfully completed.", objectImportedExportedType);
                        break;
                    }

                case DeploymentProcessItemStatus.Failure:
                    {
                        DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} has failed.", objectImportedExportedType), e.Error);
                        break;
                    }
            }
        }

        private void DeploymentService_ExportStarted(object sender, DeploymentProcessManagerEventArgs e)
        {
            var objectImportedExportedType = GetImportedExportedObjectType((DeploymentManager)sender);

            DiagnosticUtility.Designtime.TraceInformation("Export of {0} has started.", objectImportedExportedType);
        }

        #endregion

        #region IDataStreamDeploymentService Members

        /// <summary>
        /// If the definition is not a DataStreamExportDefinition, no manager runs and the content
        /// of the package as opened is returned. Otherwise any existing file at PackagePath is
        /// deleted, every manager exports in turn, and the export definition is disposed even when
        /// a manager throws.
        /// </summary>
        byte[] IDataStreamDeploymentService.Export(DataStreamDeploymentDefinition definition)
        {
            DataStreamExportDefinition exportDefinition = definition as DataStreamExportDefinition;
            DeploymentManager[] managers = this.CreateDeploymentManagers(definition);
            // ToByteArray runs inside this using block, before the package is disposed.
            using (DeploymentPackage package = new DeploymentPackage(definition.PackagePath, false))
            {
                if (exportDefinition != null)
                {
                    using (new DeploymentScope(exportDefinition.LogFile))
                    {
                        try
                        {
                            if (File.Exists(definition.PackagePath))
                            {
                                File.Delete(definition.PackagePath);
                            }

                            // A manager that throws ends the loop, so later managers do not
                            // export; the exception propagates after the export definition is
                            // disposed.
                            for (int i = 0; i < managers.Length; i++)
                            {
                                managers[i].Export(package, exportDefinition);
                            }
                        }
                        finally
                        {
                            exportDefinition.Dispose();
                        }
                    }
                }

                return package.ToByteArray();
            }
        }

        /// <summary>
        /// Order of work: open the package from the definition's path, compute the timeout, check
        /// the import mode, then run every manager inside one transaction. The package is disposed
        /// first and the import definition second, whatever the outcome. A definition of any other
        /// type throws a DeploymentException before any package is opened.
        /// </summary>
        void IDataStreamDeploymentService.Import(DataStreamDeploymentDefinition definition)
        {
            DataStreamImportDefinition importDefinition = definition as DataStreamImportDefinition;
            DeploymentManager[] managers = this.CreateDeploymentManagers(definition);
            if (importDefinition != null)
            {
                using (new DeploymentScope(importDefinition.LogFile))
                {
                    try
                    {
                        DeploymentPackage package = null;
                        try
                        {
                            package = this.GetDeploymentPackage(importDefinition);
                            // Seconds: a command timeout of 30 gives 600, and one of 1200 gives
                            // 1200.
                            var timeOut = Math.Max(MinImportTimeOut, ConfigUtil.GetDatabase().CommandTimeout);
                            // See VerifyImportMode; a mismatch between the import type and whether
                            // the data stream already exists aborts with "Incorrect import mode."
                            // before any manager runs.
                            if (VerifyImportMode(importDefinition.DataStreamId, importDefinition.ImportType))
                            {
                                var transactionTimeout = TimeSpan.FromSeconds(timeOut);

                                // Any exception while building this trace line is swallowed, so
                                // logging cannot stop the import. Both values are shown because
                                // TransactionScope caps its timeout at
                                // TransactionManager.MaximumTimeout.
                                try
                                {
                                    DiagnosticUtility.Designtime.TraceInformation(string.Format("Transaction Timeout: {0}, Max Transaction Timeout: {1}", transactionTimeout, TransactionManager.MaximumTimeout));
                                }
                                catch
                                {
                                }

                                // Required joins an ambient transaction if one exists and
                                // otherwise starts one, so all managers' imports share it. If any
                                // manager throws, Complete is skipped and disposing the scope
                                // rolls the work back.
                                using (var scope = new TransactionScope(TransactionScopeOption.Required, transactionTimeout))
                                {
                                    try
                                    {
                                        for (int i = 0; i < managers.Length; i++)
                                        {
                                            managers[i].Import(package, importDefinition);
                                        }

                                        scope.Complete();
                                    }
                                    catch (Exception ex)
                                    {
                                        // A CheckoutException wrapped as the inner exception is
                                        // rethrown on its own, so callers see it unwrapped;
                                        // anything else is rethrown as it was caught.
                                        if (ex.InnerException != null &&
                                            ex.InnerException is CheckoutException)
                                        {
                                            throw ex.InnerException;
                                        }
                                        else
                                        {
                                            throw ex;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                throw DeploymentThrowUtil.DeploymentException("Incorrect import mode.");
                            }
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            // The package stays null if GetDeploymentPackage threw, so only a
                            // package that was actually opened is disposed.
                            if (package != null)
                            {
                                package.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        // Runs after the package's finally block, on success and failure alike.
                        importDefinition.Dispose();
                    }
                }
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definition should be of type {0}.", typeof(ImportDefinitions).Name));
            }
        }

        /// <summary>
        /// Combined effect: when no data stream with this id exists, any import type except
        /// RestoreFrom is allowed; when one exists, only RestoreFrom and IgnoreIfExists are
        /// allowed. For example, Import of a package whose data stream is already registered falls
        /// to the last branch and returns false.
        /// </summary>
        private bool VerifyImportMode(Guid dataStreamId, DataStreamImportType importType)
        {
            var definitionService = Engine.GetServiceWithCheck<IDataStreamDefinitionService>();
            DataStream dataStream = null;
            // The return value of TryGetDataStream is ignored; a null out value is what marks the
            // data stream as new.
            definitionService.TryGetDataStream(dataStreamId, out dataStream);

            if (dataStream == null && importType != DataStreamImportType.RestoreFrom)
            {
                // new data stream
                return true;
            }
            else if (dataStream != null && importType == DataStreamImportType.RestoreFrom)
            {
                // existing data stream
                return true;
            }
            else if (dataStream == null)
            {
                return importType != DataStreamImportType.RestoreFrom;
            }
            else
            {
                return importType == DataStreamImportType.IgnoreIfExists;
            }
        }

        /// <summary>
        /// Returns an XML fragment without a declaration whose root element is named by
        /// Rs.XmlElementObjectsList, with each manager appending its own items for the import type.
        /// When no file exists at packagePath, the result is just the empty root element.
        /// </summary>
        string IDataStreamDeploymentService.GetObjectsListFromPackage(string packagePath, DataStreamImportType importType)
        {
            var result = new StringBuilder();
            var managers = this.CreateDeploymentManagers();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true
            };
            using (var writer = XmlWriter.Create(result, settings))
            {
                writer.WriteStartElement(Rs.XmlElementObjectsList);

                if (File.Exists(packagePath))
                {
                    using (var package = new DeploymentPackage(packagePath, true))
                    {
                        for (int i = 0; i < managers.Length; i++)
                        {
                            managers[i].CreateDeploymentItemsList(writer, package, importType);
                        }
                    }
                }

                writer.WriteEndElement();
            }

            return result.ToString();
        }

        /// <summary>
        /// The package is opened twice here, once for the id and once for the name; both lookups
        /// throw a DeploymentException when the workflow elements file is absent. The definition
        /// gets its trace log before it is returned.
        /// </summary>
        DataStreamDeploymentDefinition IDataStreamDeploymentService.CreateImportDefinitions(string objectsXml, string packagePath, string sharedResourcesPath, DataStreamImportType importType)
        {
            var dataStreamId = this.GetDataStreamIdFromPackage(packagePath);
            string dataStreamName = ((IDataStreamDeploymentServiceInternal)this).GetDataStreamNameFromPackage(packagePath);
            // The log goes into an ImportLogs subfolder of sharedResourcesPath, named from the
            // sanitized data stream name and a minute-resolution local timestamp, so two imports
            // of the same data stream within one minute get the same log file name.
            string logFilePath = Path.Combine(sharedResourcesPath, string.Format("ImportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", this.MakeValidFileName(dataStreamName), DateTime.Now));
            var definition = new DataStreamImportDefinition(packagePath, sharedResourcesPath, dataStreamId, objectsXml, importType);
            definition.CreateTraceLog(logFilePath);
            return definition;
        }

        /// <summary>
        /// The data stream must already be registered; an unknown id throws
        /// InvalidOperationException after the definition object is built but before its trace log
        /// is created.
        /// </summary>
        DataStreamDeploymentDefinition IDataStreamDeploymentService.CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid dataStreamId)
        {
            var definition = new DataStreamExportDefinition(packagePath, sharedResourcesPath, dataStreamId);
            DataStream dataStream;
            Engine.GetServiceWithCheck<IDataStreamDefinitionService>().TryGetDataStream(dataStreamId, out dataStream);
            if (dataStream == null)
            {
                throw new InvalidOperationException("The specified dashboard suite id is invalid.");
            }

            // Same naming scheme as imports, under ExportLogs; the name comes from the registered
            // data stream rather than from a package.
            string logFilePath = Path.Combine(sharedResourcesPath, string.Format("ExportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", this.MakeValidFileName(dataStream.Name), DateTime.Now));
            definition.CreateTraceLog(logFilePath);
            return definition;
        }

        /// <summary>
        /// Loads the workflow elements file into an XDocument and takes the Id child, in the
        /// metadata namespace, of the first root child whose local name ends with DataStream. If no
        /// such child or Id exists, the chained calls throw NullReferenceException, which
        /// ValidateImportedPackage turns into a DeploymentException; an Id that is not a GUID makes
        /// the Guid constructor throw FormatException.
        /// </summary>
        private Guid GetDataStreamIdFromPackage(string packagePath)
        {
            Guid result = Guid.Empty;

            using (var package = new DeploymentPackage(packagePath, true))
            {
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XDocument document = null;
                    using (var reader = package.GetFileStream(Rs.FileNameWorkflowElements).CreateSafeXmlReader())
                    {
                        document = XDocument.Load(reader);
                    }

                    XNamespace xn = "http://pmnsoft.com/sequence/2008/03/metadata";
                    result = new Guid(document.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("DataStream")).Element(xn + "Id").Value);
                }
                else
                {
                    throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup on package bytes but through XPath: it selects the first node matching "//"
        /// followed by Rs.XmlElementDataStreamId, with the seq prefix bound to the serializer
        /// namespace. A missing node throws NullReferenceException when InnerXml is read.
        /// </summary>
        private Guid GetDataStreamIdFromPackage(byte[] packageContent)
        {
            Guid result = Guid.Empty;

            using (var package = new DeploymentPackage(packageContent, true))
            {
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XPathNavigator navigator = null;
                    using (var reader = package.GetFileStream(Rs.FileNameWorkflowElements).CreateSafeXmlReader())
                    {
                        navigator = new XPathDocument(reader).CreateNavigator();
                    }

                    XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(navigator.NameTable);
                    // The seq prefix must be registered on this manager, because XPath names
                    // without a prefix match only elements in no namespace.
                    namespaceMgr.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
                    result = new Guid(navigator.SelectSingleNode("//" + Rs.XmlElementDataStreamId, namespaceMgr).InnerXml);
                }
                else
                {
                    throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
                }
            }

            return result;
        }

        /// <summary>
        /// Selects the Name under the first seq:Dashboard element anywhere in the document; if none
        /// is present, reading InnerXml throws NullReferenceException.
        /// </summary>
        string IDataStreamDeploymentServiceInternal.GetDataStreamNameFromPackage(byte[] packageContent)
        {
            string result = string.Empty;

            DeploymentPackage package = new DeploymentPackage(packageContent, true);
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                XPathNavigator navigator = null;
                using (var reader = package.GetFileStream(Rs.FileNameWorkflowElements).CreateSafeXmlReader())
                {
                    navigator = new XPathDocument(reader).CreateNavigator();
                }

                XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(navigator.NameTable);
                namespaceMgr.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
                result = navigator.SelectSingleNode("//seq:Dashboard/seq:Name", namespaceMgr).InnerXml;
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
            }

            return result;
        }

        /// <summary>
        /// The data provider scripts the given objects together with their dependencies; each
        /// result pairs the object (First) with its SQL scripts (Second). Scripting happens even
        /// when writer is null, but then nothing is written.
        /// </summary>
        void IDataStreamDeploymentServiceInternal.ScriptDatabaseObjectsWithDependencies(System.Xml.XmlWriter writer, IEnumerable<DatabaseObject> databaseObjects, Dictionary<string, object> dataModelTables)
        {
            var scriptedDatabaseObjects = this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProviderInternal>().ScriptDatabaseObjectsWithDependencies(databaseObjects);

            if (writer != null)
            {
                foreach (var databaseObjectAndItsSqlScripts in scriptedDatabaseObjects)
                {
                    // Objects other than tables and views are always written. A table is written
                    // only if it is not a non-deployment system table and its name is not a key of
                    // dataModelTables; a view is written only if it is not a non-deployment system
                    // view. For example, a table named in dataModelTables is scripted but skipped
                    // here.
                    if ((databaseObjectAndItsSqlScripts.First.DatabaseObjectType != DatabaseObjectType.Table &&
                        databaseObjectAndItsSqlScripts.First.DatabaseObjectType != DatabaseObjectType.View) ||
                        (databaseObjectAndItsSqlScripts.First.DatabaseObjectType == DatabaseObjectType.Table &&
                            (!(Util.CheckIfNonDeploymentSystemTable(databaseObjectAndItsSqlScripts.First.Name)) &&
                            !(dataModelTables.ContainsKey(databaseObjectAndItsSqlScripts.First.Name)))) ||
                        (databaseObjectAndItsSqlScripts.First.DatabaseObjectType == DatabaseObjectType.View &&
                            !(Util.CheckIfNonDeploymentSystemView(databaseObjectAndItsSqlScripts.First.Name))))
                    {
                        writer.WriteStartElement(Rs.XmlElementDatabaseObject);
                        writer.WriteAttributeString(Rs.XmlAttributeName, databaseObjectAndItsSqlScripts.First.Name);
                        writer.WriteAttributeString(Rs.XmlAttributeSchema, databaseObjectAndItsSqlScripts.First.Schema);
                        writer.WriteAttributeString(Rs.XmlAttributeType, databaseObjectAndItsSqlScripts.First.DatabaseObjectType.ToString());
                        writer.WriteStartElement(Rs.XmlElementSqlScripts);

                        foreach (string script in databaseObjectAndItsSqlScripts.Second)
                        {
                            writer.WriteStartElement(Rs.XmlElementSqlScript);
                            // Each script goes into its own CDATA section, so SQL text containing
                            // < or & needs no escaping.
                            writer.WriteCData(script);
                            writer.WriteEndElement(); // SqlScript
                        }

                        writer.WriteEndElement(); // SqlScripts
                        writer.WriteEndElement(); // DatabaseObject
                    }
                }
            }
        }

        /// <summary>
        /// String-path counterpart using XDocument: it takes the Name child of the first root child
        /// whose local name ends with DataStream, whereas the byte-array overload looks for a
        /// Dashboard element. A missing element throws NullReferenceException.
        /// </summary>
        string IDataStreamDeploymentServiceInternal.GetDataStreamNameFromPackage(string packagePath)
        {
            string result = string.Empty;

            DeploymentPackage package = new DeploymentPackage(packagePath, true);
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                XDocument document = null;
                using (var reader = package.GetFileStream(Rs.FileNameWorkflowElements).CreateSafeXmlReader())
                {
                    document = XDocument.Load(reader);
                }

                XNamespace xn = "http://pmnsoft.com/sequence/2008/03/metadata";
                result = document.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("DataStream")).Element(xn + "Name").Value;
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
            }

            return result;
        }

        /// <summary>
        /// Byte-array lookup through the XPath //seq:DataStream/seq:Id. A missing node surfaces as
        /// NullReferenceException, which is caught and rethrown as a DeploymentException that
        /// reports the package as invalid.
        /// </summary>
        Guid IDataStreamDeploymentService.GetDataStreamIdFromPackage(byte[] packageContent)
        {
            Guid result = Guid.Empty;

            DeploymentPackage package = new DeploymentPackage(packageContent, true);
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                XPathNavigator navigator = null;
                using (var reader = package.GetFileStream(Rs.FileNameWorkflowElements).CreateSafeXmlReader())
                {
                    navigator = new XPathDocument(reader).CreateNavigator();
                }

                XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(navigator.NameTable);
                namespaceMgr.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);
                try
                {
                    result = new Guid(navigator.SelectSingleNode("//seq:DataStream/seq:Id", namespaceMgr).InnerXml);
                }
                catch (NullReferenceException)
                {
                    throw DeploymentThrowUtil.DeploymentException("Invalid dashboard suite deployment package file was supplied.");
                }
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
            }

            return result;
        }

        /// <summary>
        /// Replaces each character reported by Path.GetInvalidFileNameChars with an underscore and
        /// stops once the result reaches MaxLogFileNameLength characters. For example, "Sales/Q1"
        /// becomes "Sales_Q1", and a 150-character name keeps its first 100. A null name throws
        /// NullReferenceException at the foreach.
        /// </summary>
        private string MakeValidFileName(string fileName)
        {
            StringBuilder builder = new StringBuilder();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (var ch in fileName)
            {
                if (invalidChars.Contains(ch))
                {
                    builder.Append("_");
                }
                else
                {
                    builder.Append(ch);
                }

                if (builder.Length == MaxLogFileNameLength)
                {
                    break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// The checks are independent if statements, so a manager matching more than one type would
        /// get the last match. A manager of any other type, such as
        /// DataModelsDataStreamDeploymentManager, yields an empty string, so its start and
        /// completion messages carry no object name.
        /// </summary>
        private string GetImportedExportedObjectType(DeploymentManager manager)
        {
            string objectImportedExportedType = string.Empty;
            if (manager is ProductVersionDataStreamDeploymentManager)
            {
                objectImportedExportedType = "the product version";
            }
            if (manager is WorkflowElementsDataStreamDeploymentManager)
            {
                objectImportedExportedType = "a dashboard suite";
            }
            if (manager is SystemSettingsDataStreamDeploymentManager)
            {
                objectImportedExportedType = "system settings";
            }
            if (manager is DatabaseObjectsWithDependenciesDataStreamDeploymentManager)
            {
                objectImportedExportedType = "database objects";
            }
            if (manager is SystemTablesDataStreamDeploymentManager)
            {
                objectImportedExportedType = "system tables";
            }

            return objectImportedExportedType;
        }

        #endregion

        #region IDataStreamDeploymentService Members

        /// <summary>
        /// This and the following version members forward directly to the data provider the engine
        /// returns; nothing is cached or checked here.
        /// </summary>
        public IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId)
        {
            return this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().GetDeploymentVersions(dataStreamId);
        }

        public DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId)
        {
            return this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().GetDeploymentVersion(name, dataStreamId);
        }

        Guid IDataStreamDeploymentServiceInternal.ImportedDataStreamId
        {
            get;
            set;
        }

        /// <summary>
        /// The content type is derived from fileName by MimeTypes.GetContentType, inside the try,
        /// so its failures are wrapped too. A failure whose message contains "unique index",
        /// ignoring case, is reported as Rs.VersionNameAlreadyExists; any other failure is wrapped
        /// in a DeploymentException that keeps the original as its inner exception.
        /// </summary>
        public void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string fileName)
        {
            try
            {
                var contentType = MimeTypes.GetContentType(fileName);
                this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().AddDeploymentVersion(version, package, contentType);
            }
            catch (Exception ex)
            {
                DeploymentException returnException = null;
                if (ex.Message.IndexOf("unique index", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    returnException = new DeploymentException(Rs.VersionNameAlreadyExists);
                }
                else
                {
                    returnException = new DeploymentException(ex.Message, ex);
                }

                throw returnException;
            }
        }

        public void DeleteDeploymentVersion(int versionId)
        {
            this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().DeleteDeploymentVersion(versionId);
        }

        public void UpdateDeploymentVersion(int versionId, string comments, string remarks)
        {
            this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().UpdateDeploymentVersion(versionId, comments, remarks);
        }

        public DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId)
        {
            return this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().GetDeploymentVersion(versionId, dataStreamId);
        }

        public byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
        {
            return this.Engine.GetDataProviderWithCheck<IDataStreamDeploymentDataProvider>().GetDeploymentVersionPackage(versionId, out contentType);
        }

        /// <summary>
        /// The package check runs first; the registered validators run only when it passes, in
        /// ascending order of their registered order. Every validator runs even after one fails, so
        /// all problems are reported.
        /// </summary>
        public bool Validate(ValidationContext context, string packagePath, DataStreamImportType importType, Guid dataStreamId)
        {
            // The package check receives the path, import type and data stream id; the package is
            // opened for the registered validators only if this check passes.
            bool result = new DataStreamPackageValidator(packagePath, importType, dataStreamId).Validate(context);

            if (result)
            {
                DeploymentValidator validator = null;
                // This using statement has no braces and covers the foreach, so one package
                // instance is passed to every validator and is disposed after the last one runs.
                using (DeploymentPackage package = this.GetDeploymentPackage(packagePath))
                foreach (Type type in this.validatorsCache.Values)
                {
                    // Each validator type needs an instance constructor, public or not, whose
                    // single parameter accepts the package's type; otherwise GetConstructor
                    // returns null and Invoke throws NullReferenceException. A new validator
                    // instance is built on every call. With no validators registered, the result
                    // is that of the package check alone.
                    validator = (DeploymentValidator)type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new Type[] { package.GetType() }, null).Invoke(new object[] { package });
                    try
                    {
                        result &= validator.Validate(context);
                    }
                    catch (FileNotFoundException)
                    {
                        // do nothing, because this could happen because of old package import, and the validators are looking for files that don't exist in the old packages.
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Starts as true only for Import, so any import type other than Import or RestoreFrom
        /// yields false. Import is valid only when no data stream with the package's id is
        /// registered; RestoreFrom is valid only when the package's id equals dataStreamId. A
        /// package without a DataStream Id raises NullReferenceException from the id lookup, which
        /// becomes a DeploymentException carrying Rs.ExPackageDoesNotContainDataStream.
        /// </summary>
        public bool ValidateImportedPackage(string packagePath, Guid dataStreamId, DataStreamImportType importType)
        {
            bool result = importType == DataStreamImportType.Import;

            var definitionService = Engine.GetServiceWithCheck<IDataStreamDefinitionService>();

            try
            {
                var packageWorkflowElementsId = this.GetDataStreamIdFromPackage(packagePath);
                DataStream dataStream = null;
                if (packageWorkflowElementsId != Guid.Empty)
                {
                    definitionService.TryGetDataStream(packageWorkflowElementsId, out dataStream);
                }

                switch (importType)
                {
                    case DataStreamImportType.Import:
                        result = dataStream == null;
                        break;
                    case DataStreamImportType.RestoreFrom:
                        result = packageWorkflowElementsId == dataStreamId;
                        break;
                }
            }
            catch (NullReferenceException)
            {
                throw new DeploymentException(Rs.ExPackageDoesNotContainDataStream);
            }

            return result;
        }

        /// <summary>
        /// A package with no recorded time zone fails with the softer message, since the zones may
        /// still match; a recorded zone that differs from the engine's fails outright. errorMessage
        /// stays null when the result is true.
        /// </summary>
        public bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage)
        {
            bool result = true;
            errorMessage = null;
            using (var package = new DeploymentPackage(packagePath, true))
            {
                if (package.EngineTimeZone == null)
                {
                    result = false;
                    errorMessage = "The time zone of the package may be different than the time zone of the system.";
                }
                else if (package.EngineTimeZone != Engine.GetEngineTimeZone())
                {
                    result = false;
                    errorMessage = "The time zone of the package is different than the time zone of the system.";
                }
            }

            return result;
        }

        /// <summary>
        /// Passing null registers the validators listed in this service's own assembly. Each call
        /// adds to the existing registry; a type already present is skipped.
        /// </summary>
        public void RegisterDeploymentValidators(Assembly assembly)
        {
            if (assembly == null)
            {
                assembly = typeof(DataStreamDeploymentService).Assembly;
            }

            lock (DataStreamDeploymentService.lockObject)
            {
                LoadDeploymentValidators(assembly);
            }
        }

        /// <summary>
        /// Each validator element needs order and type attributes, and a missing attribute throws
        /// NullReferenceException. An order that does not parse leaves 0; an element whose order is
        /// 0 or whose type cannot be resolved is skipped without error.
        /// </summary>
        private void LoadDeploymentValidators(Assembly assembly)
        {
            XDocument reader = null;
            using (var stream = this.GetDeploymentValidatorsResourceStream(assembly).CreateSafeXmlReader())
            {
                reader = XDocument.Load(stream);
            }

            if (reader != null)
            {
                IEnumerable<XElement> validatorsElements = reader.Root.Elements("validator");
                int validatorOrder = 0;
                Type validatorType = null;
                foreach (XElement validatorElement in validatorsElements)
                {
                    int.TryParse(validatorElement.Attribute("order").Value, out validatorOrder);
                    // Type.GetType resolves an unqualified name only in the calling assembly and
                    // mscorlib, so entries for types in other assemblies need assembly-qualified
                    // names.
                    validatorType = Type.GetType(validatorElement.Attribute("type").Value);
                    if (validatorOrder != 0 && validatorType != null)
                    {
                        if (!this.distinctsValidators.ContainsKey(validatorType))
                        {
                            this.validatorsCache.Add(validatorOrder, validatorType);
                            this.distinctsValidators.Add(validatorType, validatorType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first manifest resource whose name ends with
        /// DataStreamDeploymentValidators.xml, ignoring case, so the file can sit under any
        /// namespace prefix. If there is none, the exception from
        /// DeploymentThrowUtil.ResourceFileDoesNotExist is thrown.
        /// </summary>
        private Stream GetDeploymentValidatorsResourceStream(Assembly assembly)
        {
            string resourceSuffix = "DataStreamDeploymentValidators.xml";
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(resourceSuffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly.GetManifestResourceStream(resourceName);
                }
            }

            throw DeploymentThrowUtil.ResourceFileDoesNotExist(resourceSuffix, assembly);
        }

        /// <summary>
        /// Opens an existing package by path. The caller owns the returned package and must dispose
        /// it, as Import and Validate do. A missing file throws a DeploymentException naming the
        /// path, and a failure inside the constructor propagates unchanged.
        /// </summary>
        internal DeploymentPackage GetDeploymentPackage(string packagePath)
        {
            DeploymentPackage package = null;
            if (File.Exists(packagePath))
            {
                try
                {
                    package = new DeploymentPackage(packagePath, true);
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException(string.Format("The deployment package is not found at {0}", packagePath));
            }

            return package;
        }

        /// <summary>
        /// A null definition throws a DeploymentException rather than a NullReferenceException;
        /// otherwise this defers to the path overload.
        /// </summary>
        internal DeploymentPackage GetDeploymentPackage(DataStreamImportDefinition definition)
        {
            DeploymentPackage result = null;
            if (definition != null)
            {
                result = GetDeploymentPackage(definition.PackagePath);
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definitions should be of type {0}.", typeof(ImportDefinitions).Name));
            }

            return result;
        }
        #endregion
    }
}
