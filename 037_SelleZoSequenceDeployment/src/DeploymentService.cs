/*
 * Coordinates export and import of workflow deployment packages by running an ordered set of
 * deployment managers, each handling one kind of content, and routing their progress events into
 * design-time tracing. Import builds its managers from an ImportDefinitions, checks extensions and
 * the import mode, then runs every manager inside one TransactionScope and rolls back system
 * tables on failure. Export deletes any existing package file, lets each manager write into a new
 * package and returns its bytes. At startup, validator types are read from an embedded
 * DeploymentValidators.xml resource into an order-sorted cache that Validate instantiates per
 * package. Version storage and schema queries are forwarded to the engine's deployment data
 * providers.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.ComponentModel;
using SelleZo.Sequence.Deployment.ComponentModel.Validation;
using SelleZo.Sequence.Deployment.DeploymentManagers;
using SelleZo.Sequence.Deployment.Mappings;
using MappingType = SelleZo.Sequence.Deployment.Mappings.MappingType;
using SelleZo.Sequence.Deployment.Providers;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// DeploymentService is the core service of the deployment process with the
    /// composite of a number of deployment managers. The managers responsible for
    /// processing specific deployment tasks, such as importing or exporting
    /// database objects.
    /// </summary>
    public sealed class DeploymentService : WorkflowEngineService, IDeploymentService, IDeploymentServiceInternal
    {
        #region Consts

        /// <summary>
        /// Upper bound on the characters MakeValidFileName keeps, so the workflow-name part of a
        /// trace log file name never exceeds 100 characters before the timestamp and extension are
        /// appended.
        /// </summary>
        internal const int MaxLogFileNameLength = 100;
        /// <summary>
        /// Floor, in seconds, for the import transaction timeout: Import takes the larger of this
        /// and the database command timeout, so a configured command timeout of 30 s still yields
        /// 600 s, while 900 s yields 900 s.
        /// </summary>
        internal static readonly double MinImportTimeOut = 600;
        /// <summary>
        /// Static, so one lock serializes validator registration across every DeploymentService
        /// instance, even though the caches it guards belong to each instance.
        /// </summary>
        private static object lockObject = new object();
        #endregion

        /// <summary>
        /// Validator types keyed by their configured order; SortedList keeps Values in ascending
        /// key order, which is the order Validate runs them in. Adding a second type under an order
        /// that is already present makes Add throw ArgumentException.
        /// </summary>
        private SortedList<int, Type> validatorsCache;
        /// <summary>
        /// Used only as a set of already registered validator types (key and value are the same
        /// type), so registering the same assembly twice adds nothing new.
        /// </summary>
        private Dictionary<Type, Type> distinctsValidators;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentService"/> class.
        /// </summary>
        public DeploymentService()
        {
            // Both collections must exist before OnStarted calls RegisterDeploymentValidators,
            // which fills them.
            validatorsCache = new SortedList<int, Type>();
            distinctsValidators = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// Occurs when the Machina+ is started.
        /// </summary>
        protected internal override void OnStarted()
        {
            // Passing null registers the validators embedded in this assembly; this call sits
            // outside the try below, so a missing DeploymentValidators.xml resource in this
            // assembly stops startup.
            RegisterDeploymentValidators(null);

            // Loads the connector assembly by its full display name; if it cannot be loaded, or
            // its validator resource cannot be read, the exception is swallowed and startup
            // continues with only the built-in validators.
            try
            {
                Assembly assembly = Assembly.Load("SelleZo.Sequence.SAPConnector, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1");

                if (assembly != null) //check if SAPConnector is installed
                {
                    RegisterDeploymentValidators(assembly);
                }
            }
            catch
            {
                //do nothing
            }

            // Base startup runs only after the validator cache has been filled.
            base.OnStarted();
        }

        #region Deployment Managers
        /// <summary>
        /// Creates the deployment managers for the purpose of packaging.
        /// </summary>
        /// <returns></returns>
        private DeploymentManager[] CreateDeploymentManagers()
        {
            // Managers for listing package contents in GetObjectsListFromPackage: no Definition is
            // set and no events are subscribed, so nothing they do reaches the trace handlers
            // below. Array order is the order their items appear in the objects list.
            return new DeploymentManager[]
			{ 
				new ProductVersionDeploymentManager(this),
				new SystemSettingsDeploymentManager(this),
				new SystemTablesDeploymentManager(this),
    			new GlobalWorkflowVariablesDeploymentManager(this),
                new JobsDeploymentManager(this),
				new WorkflowElementsDeploymentManager(this),
				new DatabaseObjectsDeploymentManager(this),
				new DatabaseObjectsWithDependenciesDeploymentManager(this),
				new PermissionsDeploymentManager(this),
				new RoleBasedPermissionsDeploymentManager(this),
				new ExternalFilesDeploymentManager(this)
			};
        }

        /// <summary>
        /// Creates the deployment managers for the purpose of importing or exporting given specific deployment definitions.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <returns></returns>
        private DeploymentManager[] CreateDeploymentManagers(DeploymentDefinition definition)
        {
            // Returns a fresh set of managers on each call, all sharing the given definition; the
            // branch picks the import or export sequence by the definition's runtime type.
            DeploymentManager[] managers = null;

            // Import walks this array front to back inside one transaction, and its failure
            // handler takes element 2 as the SystemTablesDeploymentManager to roll back, so that
            // entry must stay at index 2. A second SystemTablesDeploymentManager, built with true,
            // runs after the workflow elements manager.
            if (definition is ImportDefinitions)
            {
                managers = new DeploymentManager[]
                { 
				    // NOTE: The order in which the import managers are defined in this collection is the order in which they will actually be processed.

				    new ProductVersionDeploymentManager(this) { Definition = definition },
				    new SystemSettingsDeploymentManager(this) { Definition = definition },
				    new SystemTablesDeploymentManager(this) { Definition = definition },
                    new GlobalWorkflowVariablesDeploymentManager(this) { Definition = definition },
				    new AddRecordTableDeploymetManager(this) { Definition = definition },
				    new DataModelsDeploymentManager(this) { Definition = definition },
                    new JobsDeploymentManager(this) { Definition = definition },
				    new WorkflowElementsDeploymentManager(this) { Definition = definition },
				    new SystemTablesDeploymentManager(this, true) { Definition = definition },
				    new DatabaseObjectsDeploymentManager(this) { Definition = definition },
				    new DatabaseObjectsWithDependenciesDeploymentManager(this) { Definition = definition },
				    new PermissionsDeploymentManager(this) { Definition = definition },
				    new RoleDeploymentManager(this) { Definition = definition },
				    new RoleBasedPermissionsDeploymentManager(this) { Definition = definition },
				    new ExternalFilesDeploymentManager(this) { Definition = definition }
			    };
            }
            else
            {
                // Used for every non-import definition, including ExportDefinitions. Unlike the
                // import list it has no AddRecordTable, DataModels, DatabaseObjects or second
                // SystemTables manager, and it ends with ObsMappingsDeploymentManager.
                managers = new DeploymentManager[]
                { 
				    // NOTE: The order in which the managers are defined in this collection is the order in which they will actually be processed.

				    new ProductVersionDeploymentManager(this) { Definition = definition },
				    new SystemSettingsDeploymentManager(this) { Definition = definition },
				    new SystemTablesDeploymentManager(this) { Definition = definition },
				    new GlobalWorkflowVariablesDeploymentManager(this) { Definition = definition },
                    new JobsDeploymentManager(this) { Definition = definition },
				    new WorkflowElementsDeploymentManager(this) { Definition = definition },
				    new DatabaseObjectsWithDependenciesDeploymentManager(this) { Definition = definition },
				    new PermissionsDeploymentManager(this) { Definition = definition },
				    new RoleDeploymentManager(this) { Definition = definition },
				    new RoleBasedPermissionsDeploymentManager(this) { Definition = definition },
				    new ExternalFilesDeploymentManager(this) { Definition = definition },
				    new ObsMappingsDeploymentManager(this) { Definition = definition }
			    };
            }

            // Every manager's four phase events and four item events are wired to the tracing
            // handlers in this region; the handlers receive the manager as sender, which
            // GetImportedExportedObjectType uses to name the content being processed.
            for (int i = 0; i < managers.Length; i++)
            {
                managers[i].ExportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(DeploymentService_ExportStarted);
                managers[i].ExportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(DeploymentService_ExportCompleted);
                managers[i].ImportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(DeploymentService_ImportStarted);
                managers[i].ImportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(DeploymentService_ImportCompleted);

                managers[i].ItemExporting += new EventHandler<DeploymentProcessItemEventArgs>(DeploymentService_ItemExporting);
                managers[i].ItemExported += new EventHandler<DeploymentProcessItemEventArgs>(DeploymentService_ItemExported);
                managers[i].ItemImporting += new EventHandler<DeploymentProcessItemEventArgs>(DeploymentService_ItemImporting);
                managers[i].ItemImported += new EventHandler<DeploymentProcessItemEventArgs>(DeploymentService_ItemImported);
            }

            return managers;
        }

        /// <summary>
        /// Maps a manager to the phrase used in phase trace messages. Each if is tested in turn and
        /// a later match overwrites an earlier one, so for an instance of more than one listed type
        /// the last listed match wins. A null manager gives "the package"; a manager matching none
        /// of the types gives an empty string.
        /// </summary>
        private string GetImportedExportedObjectType(DeploymentManager manager)
        {
            string type = string.Empty;

            if (manager == null) type = "the package";
            if (manager is ProductVersionDeploymentManager) type = "the product version";
            if (manager is SystemSettingsDeploymentManager) type = "system settings";
            if (manager is WorkflowElementsDeploymentManager) type = "a workflow";
            if (manager is DatabaseObjectsDeploymentManager) type = "database objects";
            if (manager is DatabaseObjectsWithDependenciesDeploymentManager) type = "database objects";
            if (manager is DataModelsDeploymentManager) type = "data models";
            if (manager is ExternalFilesDeploymentManager) type = "external files";
            if (manager is PermissionsDeploymentManager) type = "permissions";
            if (manager is RoleBasedPermissionsDeploymentManager) type = "role-based permissions";
            if (manager is StatisticsDeploymentManager) type = "statistics";
            if (manager is SystemTablesDeploymentManager) type = "system tables";
            if (manager is GlobalWorkflowVariablesDeploymentManager) type = "global variables";
            if (manager is ObsMappingsDeploymentManager) type = "OBS mappings";
            if (manager is JobsDeploymentManager) type = "jobs and hosts";

            return type;
        }

        /// <summary>
        /// Handles the ExportStarted event of the DeploymentService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessManagerEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ExportStarted(object sender, DeploymentProcessManagerEventArgs e)
        {
            // sender is the manager that raised the event, as wired in
            // CreateDeploymentManagers(definition); only its type is used to choose the phrase.
            string type = GetImportedExportedObjectType((DeploymentManager)sender);

            DiagnosticUtility.Designtime.TraceInformation("Export of {0} has started.", type);
        }

        /// <summary>
        /// Handles the ExportCompleted event of the DeploymentService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessManagerEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ExportCompleted(object sender, DeploymentProcessManagerEventArgs e)
        {
            string type = GetImportedExportedObjectType((DeploymentManager)sender);

            // Only Success and Failure are traced; any other status ends the export phase without
            // a message. Failure passes e.Error to TraceException.
            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    DiagnosticUtility.Designtime.TraceInformation("Export of {0} was successfully completed.", type);
                    break;
                case DeploymentProcessItemStatus.Failure:
                    DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} has failed.", type), e.Error);
                    break;
            }
        }

        /// <summary>
        /// Handles the ImportStarted event of the DeploymentService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessManagerEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ImportStarted(object sender, DeploymentProcessManagerEventArgs e)
        {
            string type = GetImportedExportedObjectType((DeploymentManager)sender);

            DiagnosticUtility.Designtime.TraceInformation("Import of {0} has started.", type);
        }

        /// <summary>
        /// Handles the ImportCompleted event of the DeploymentService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessManagerEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ImportCompleted(object sender, DeploymentProcessManagerEventArgs e)
        {
            // Import also calls this handler directly with a null sender when the import mode
            // check fails, which traces "Import of the package has failed." together with the
            // generated DeploymentException.
            string type = GetImportedExportedObjectType((DeploymentManager)sender);

            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    DiagnosticUtility.Designtime.TraceInformation("Import of {0} was successfully completed.", type);
                    break;
                case DeploymentProcessItemStatus.Failure:
                    DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} has failed.", type), e.Error);
                    break;
            }
        }

        /// <summary>
        /// Handles the ItemExporting event of the DeploymentManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessItemEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ItemExporting(object sender, DeploymentProcessItemEventArgs e)
        {
            // A non-empty CustomMessage replaces the default "Export of {name} {type} has
            // started." text entirely; ItemName and ItemType are then not traced.
            if (string.IsNullOrEmpty(e.CustomMessage))
                DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} has started.", e.ItemName, e.ItemType);
            else
                DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
        }

        /// <summary>
        /// Handles the ItemExported event of the DeploymentManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessItemEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ItemExported(object sender, DeploymentProcessItemEventArgs e)
        {
            // Statuses other than Success and Failure, such as Warning, are not traced for
            // exported items, unlike ItemImported.
            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    if (string.IsNullOrEmpty(e.CustomMessage))
                        DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} was successfully completed.", e.ItemName, e.ItemType);
                    else
                        DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
                    break;
                case DeploymentProcessItemStatus.Failure:
                    if (string.IsNullOrEmpty(e.CustomMessage))
                        DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
                    else
                        DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
                    break;
            }
        }

        /// <summary>
        /// Handles the ItemImporting event of the DeploymentManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessItemEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ItemImporting(object sender, DeploymentProcessItemEventArgs e)
        {
            // Same rule as ItemExporting: CustomMessage, when set, is traced instead of the
            // default started text.
            if (string.IsNullOrEmpty(e.CustomMessage))
                DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} has started.", e.ItemName, e.ItemType);
            else
                DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
        }

        /// <summary>
        /// Handles the ItemImported event of the DeploymentManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeploymentProcessItemEventArgs"/> instance containing the event data.</param>
        private void DeploymentService_ItemImported(object sender, DeploymentProcessItemEventArgs e)
        {
            // Imported items add a Warning case, traced with TraceWarning and the error; with
            // ItemName Orders, ItemType table and no CustomMessage the text is "Error occurred
            // during the import of Orders table.".
            switch (e.Status)
            {
                case DeploymentProcessItemStatus.Success:
                    if (string.IsNullOrEmpty(e.CustomMessage))
                        DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} was successfully completed.", e.ItemName, e.ItemType);
                    else
                        DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
                    break;
                case DeploymentProcessItemStatus.Failure:
                    if (string.IsNullOrEmpty(e.CustomMessage))
                        DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
                    else
                        DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
                    break;
                case DeploymentProcessItemStatus.Warning:
                    if (string.IsNullOrEmpty(e.CustomMessage))
                        DiagnosticUtility.Designtime.TraceWarning(string.Format("Error occurred during the import of {0} {1}.", e.ItemName, e.ItemType), e.Error);
                    else
                        DiagnosticUtility.Designtime.TraceWarning(e.CustomMessage, e.Error);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Gets the workflow space id from deployment package.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        private Guid GetWorkflowSpaceIdFromPackage(string packagePath)
        {
            // Opens the package, loads its workflow elements file into an XPathDocument and takes
            // the Id under the first WorkflowSpace element in document order. If that node is
            // absent, SelectSingleNode returns null and InnerXml throws NullReferenceException,
            // which ValidateImportedPackage turns into a package-without-workflow error; a
            // malformed id makes the Guid constructor throw FormatException.
            Guid workflowSpaceId = Guid.Empty;

            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XPathNavigator xPathNavigatorSpace = null;
                    // XPathDocument reads the whole stream while being built, so the reader can be
                    // disposed before the navigator is queried.
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        xPathNavigatorSpace = new XPathDocument(reader).CreateNavigator();
                    }

                    XmlNamespaceManager manager = new XmlNamespaceManager(xPathNavigatorSpace.NameTable);

                    // The seq prefix must be bound to the serializer's namespace URI; without it
                    // the XPath would not match the namespaced elements.
                    manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);

                    string workflowSpaceIdValue = xPathNavigatorSpace.SelectSingleNode("//seq:WorkflowSpace/seq:Id", manager).InnerXml;
                    workflowSpaceId = new Guid(workflowSpaceIdValue);
                }
                else
                {
                    // Without the workflow elements file there is nothing to read the id from, so
                    // a DeploymentException is raised instead of returning Guid.Empty.
                    throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
                }
            }
            return workflowSpaceId;
        }

        /// <summary>
        /// Gets the workflow id from deployment package.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        private Guid GetWorkflowIdFromPackage(string packagePath)
        {
            // Same steps as GetWorkflowSpaceIdFromPackage, but selects the Id of the first
            // Workflow element; CreateImportDefinitions and ValidateImportedPackage both use it to
            // learn which workflow the package carries.
            Guid workflowId = Guid.Empty;

            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XPathNavigator xPathNavigatorSpace = null;
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        xPathNavigatorSpace = new XPathDocument(reader).CreateNavigator();
                    }
                    XmlNamespaceManager manager = new XmlNamespaceManager(xPathNavigatorSpace.NameTable);

                    manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);

                    // //seq:Workflow matches only elements named Workflow, so the WorkflowSpace Id
                    // read by the space lookup is not picked up here.
                    string workflowIdValue = xPathNavigatorSpace.SelectSingleNode("//seq:Workflow/seq:Id", manager).InnerXml;
                    workflowId = new Guid(workflowIdValue);
                }
                else
                {
                    throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
                }
            }

            return workflowId;
        }

        /// <summary>
        /// Gets the name of the workflow from package.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        string IDeploymentServiceInternal.GetWorkflowNameFromPackage(string packagePath)
        {
            // Returns the raw inner XML of the first Workflow Name element, which
            // CreateImportDefinitions passes through MakeValidFileName to build the import log
            // file name.
            string workflowName = string.Empty;

            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XPathNavigator xPathNavigatorSpace = null;
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        xPathNavigatorSpace = new XPathDocument(reader).CreateNavigator();
                    }
                    XmlNamespaceManager manager = new XmlNamespaceManager(xPathNavigatorSpace.NameTable);

                    manager.AddNamespace("seq", XmlWorkflowElementSerializer.NamespaceURI);

                    workflowName = xPathNavigatorSpace.SelectSingleNode("//seq:Workflow/seq:Name", manager).InnerXml;
                }
                else
                {
                    throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
                }
            }

            return workflowName;
        }

        /// <summary>
        /// Decides whether the import type fits whether the workflow already exists in the engine.
        /// Traced cases: an absent workflow gives true for Import and ImportAsDuplicatedWorkflow
        /// and false for RestoreFrom; an existing workflow gives true for RestoreFrom and
        /// ImportAsDuplicatedWorkflow and false for Import. An existing workflow with any other
        /// import type falls through to the last line and gives true.
        /// </summary>
        private bool VerifyImportMode(Guid workflowId, ImportType importType)
        {
            IWorkflowDefinitionService definitionService = WorkflowEngineExtensions.GetServiceWithCheck<IWorkflowDefinitionService>(Engine);
            // Linear search over every workflow known to the definition service; null means no
            // installed workflow has the package's id.
            var existedWorfklow = definitionService.Workflows.Where(w => { return w.Id == workflowId; }).FirstOrDefault();

            // if Import && doesn't exist or Restore from  && exist or Duplicate && doesn't exist
            if ((existedWorfklow == null && importType != ImportType.RestoreFrom) || (existedWorfklow != null && importType == ImportType.RestoreFrom)
                || (existedWorfklow != null && importType == ImportType.ImportAsDuplicatedWorkflow))
                return true;
            else if (existedWorfklow == null) // ImportAsDuplicatedWorkflow - doesn't exist 
                return !(importType == ImportType.RestoreFrom);

            // Reached only when the workflow exists and the type is neither RestoreFrom nor
            // ImportAsDuplicatedWorkflow.
            return importType != ImportType.Import; // importing a existed workflow without overwrite
        }

        /// <summary>
        /// Gets a list of objects in the package in an XML format.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns>a string containing an XML document in the format of:
        /// <code>
        /// &lt;objectsList&gt;
        ///		&lt;objectType&gt;
        ///			&lt;name&gt;objectName&lt;/name&gt;
        ///         &lt;checked&gt;true&lt;/checked&gt;
        ///			&lt;objectSubType&gt;objectSubType&lt;/objectSubType&gt;
        ///			&lt;isNewObject&gt;true&lt;/isNewObject&gt;
        ///         [ &lt;workflowSpaceId&gt;00000000-0000-0000-0000-000000000000&lt;/workflowSpaceId&gt; ]
        ///         [ &lt;workflowId&gt;00000000-0000-0000-0000-000000000000&lt;/workflowId&gt; ]
        ///		&lt;/objectType&gt;
        ///	&lt;/objectsList&gt;
        /// </code>
        /// </returns>
        string IDeploymentService.GetObjectsListFromPackage(string packagePath, ImportType importType)
        {
            // Builds the list with the definition-less managers, each writing its own elements
            // between the single root start and end elements.
            StringBuilder stringBuilder = new StringBuilder();
            DeploymentManager[] deploymentManagers = CreateDeploymentManagers();
            // No XML declaration, so the returned string begins directly with the root element.
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };

            using (XmlWriter writer = XmlWriter.Create(stringBuilder, settings))
            {
                writer.WriteStartElement(Rs.XmlElementObjectsList);

                // A missing package is not an error here: the result is just the empty root
                // element.
                if (File.Exists(packagePath))
                {
                    using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
                    {
                        foreach (DeploymentManager manager in deploymentManagers)
                        {
                            manager.CreateDeploymentItemsList(writer, package, importType);
                        }
                    }
                }

                writer.WriteEndElement();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Creates the import definitions.
        /// </summary>
        /// <param name="objectsXml">The object XML list.</param>
        /// <param name="packagePath">The package path.</param>
        /// <param name="sharedResourcesPath">The shared resources path.</param>
        /// <param name="importType">Type of the import.</param>
        /// <returns></returns>
        DeploymentDefinition IDeploymentService.CreateImportDefinitions(string objectsXml, string packagePath, string sharedResourcesPath, ImportType importType)
        {
            // Opens the package twice, once for the id and once for the name; both reads throw if
            // the workflow elements file or its Workflow node is missing, so no definition is
            // created for such a package.
            Guid workflowId = GetWorkflowIdFromPackage(packagePath);
            string workflowName = ((IDeploymentServiceInternal)this).GetWorkflowNameFromPackage(packagePath);
            // The log goes under ImportLogs in the shared resources path, named from the sanitized
            // workflow name, an underscore and the local time to the minute in yyyy_MM_dd_HH_mm
            // form; a workflow named Sales/Q1 gives a file name starting Sales_Q1_ and ending
            // .svclog. Two imports of the same workflow within the same minute resolve to the same
            // path.
            string tempLogPath = Path.Combine(sharedResourcesPath, string.Format("ImportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", MakeValidFileName(workflowName), DateTime.Now));
            ImportDefinitions definitions = new ImportDefinitions(packagePath, sharedResourcesPath, workflowId, objectsXml, importType);

            // Import later wraps its whole run in a DeploymentScope over this definition's
            // LogFile, and Export does the same for export definitions.
            definitions.CreateTraceLog(tempLogPath);

            return definitions;
        }

        /// <summary>
        /// Creates the export definitions.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <param name="sharedResourcesPath">The shared resources path.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        DeploymentDefinition IDeploymentService.CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid workflowId)
        {
            // The workflow is looked up only to name the log file; its name, not its id, goes
            // through MakeValidFileName.
            ExportDefinitions definitions = new ExportDefinitions(packagePath, sharedResourcesPath, workflowId);
            IWorkflowDefinitionService definitionService = WorkflowEngineExtensions.GetServiceWithCheck<IWorkflowDefinitionService>(Engine);
            Workflow workflow = definitionService.GetWorkflow(workflowId);
            // Same naming scheme as the import logs, but under ExportLogs.
            string tempLogPath = Path.Combine(sharedResourcesPath, string.Format("ExportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", MakeValidFileName(workflow.Name), DateTime.Now));

            definitions.CreateTraceLog(tempLogPath);

            return definitions;
        }

        /// <summary>
        /// Walks the name once, replacing each character that Path.GetInvalidFileNameChars reports
        /// with an underscore and stopping once 100 characters are collected; "Sales/Q1" becomes
        /// "Sales_Q1", and a 150-character name keeps its first 100. An empty name yields an empty
        /// string, so the log file name then starts with the underscore before the timestamp. A
        /// null name throws when enumerated.
        /// </summary>
        private string MakeValidFileName(string fileName)
        {
            StringBuilder validFileName = new StringBuilder();
            char[] invalidChars = Path.GetInvalidFileNameChars();

            foreach (char c in fileName)
            {
                if (invalidChars.Contains(c))
                    validFileName.Append("_");
                else
                    validFileName.Append(c);

                // Checked after appending, and each input character adds exactly one output
                // character, so the loop ends with exactly MaxLogFileNameLength characters and the
                // length can never skip past the limit.
                if (validFileName.Length == MaxLogFileNameLength)
                    break;
            }

            return validFileName.ToString();
        }

        /// <summary>
        /// Export the workflow based on the specified definitions.
        /// </summary>
        /// <param name="definition">The definitions.</param>
        /// <returns>Workflow package</returns>
        byte[] IDeploymentService.Export(DeploymentDefinition definition)
        {
            // A definition that is not ExportDefinitions still gets a package object, but no
            // manager runs and no file is deleted; the bytes of the untouched package are
            // returned.
            ExportDefinitions exportDefinition = definition as ExportDefinitions;
            DeploymentManager[] managers = CreateDeploymentManagers(definition);

            // The package object is created before the existing file is deleted and stays open
            // until its bytes are taken, which happens after the trace scope and the definition
            // are disposed.
            using (DeploymentPackage package = new DeploymentPackage(definition.PackagePath, false))
            {
                if (exportDefinition != null)
                {
                    using (DeploymentScope traceScope = new DeploymentScope(exportDefinition.LogFile))
                    {
                        try
                        {
                            // Delete package before generating
                            if (File.Exists(definition.PackagePath))
                                File.Delete(definition.PackagePath);

                            // Managers write into the same package in array order; an exception
                            // from any manager stops the loop and propagates after the definition
                            // is disposed.
                            for (int i = 0; i < managers.Length; i++)
                            {
                                managers[i].Export(package, exportDefinition);
                            }
                        }
                        finally
                        {
                            // Disposed on success and failure alike, so an export definition
                            // cannot be reused after Export.
                            exportDefinition.Dispose();
                        }
                    }
                }

                return package.ToByteArray();
            }
        }

        /// <summary>
        /// Import the deployment package as defined in deployment definitions.
        /// </summary>
        /// <param name="definition">The deployment package.</param>
        /// <returns></returns>
        void IDeploymentService.Import(DeploymentDefinition definition)
        {
            // The definition is disposed in the outer finally whether the import succeeds or
            // fails, so each ImportDefinitions serves a single Import call.
            ImportDefinitions importDefinition = definition as ImportDefinitions;
            // Managers are created even when the definition has the wrong type; they are then
            // discarded when the else branch throws.
            DeploymentManager[] managers = this.CreateDeploymentManagers(definition);

            if (importDefinition != null)
            {
                using (DeploymentScope traceScope = new DeploymentScope(importDefinition.LogFile))
                {
                    try
                    {
                        // Declared outside the inner try so both the rollback handler and the
                        // finally can reach it; it stays null if an exception occurs before
                        // GetDeploymentPackage returns.
                        DeploymentPackage package = null;

                        try
                        {
                            ((IDeploymentServiceInternal)this).CheckForMissingExtensions(importDefinition.PackagePath);

                            package = this.GetDeploymentPackage(importDefinition);

                            // When IgnoreMissingExtensions is false, any element in the workflow
                            // elements file whose name starts with Extension_ and matches no
                            // installed extension cancels the import before the transaction
                            // starts.
                            if (!importDefinition.IgnoreMissingExtensions && ((IDeploymentServiceInternal)this).CheckForMissingExtensions(package))
                                throw DeploymentThrowUtil.DeploymentException("Missing workflow element extensions were found in the package.\nImport was canceled.");

                            // Set default limit as 10 minutes to prevent incomplete Import transaction 
                            double timeout = Math.Max(MinImportTimeOut, ConfigUtil.GetDatabase().CommandTimeout);
                            // The mode is checked against the workflow id stored in the
                            // definition, which CreateImportDefinitions read from the package.
                            if (VerifyImportMode(importDefinition.WorkflowId, importDefinition.ImportType))
                            {
                                TimeSpan transactionTimeout = TimeSpan.FromSeconds(timeout);

                                try
                                {
                                    // Traces the requested timeout next to the machine-wide
                                    // TransactionManager.MaximumTimeout, which System.Transactions
                                    // uses to cap a scope's timeout; any exception while tracing
                                    // is swallowed so it cannot stop the import.
                                    DiagnosticUtility.Designtime.TraceInformation(string.Format("Transaction Timeout: {0}, Max Transaction Timeout: {1}",
                                        transactionTimeout, System.Transactions.TransactionManager.MaximumTimeout));
                                }
                                catch { }

                                TransactionOptions settings = new TransactionOptions();
                                settings.Timeout = transactionTimeout;

                                // Required joins an ambient transaction if one exists, otherwise
                                // starts one; every manager's Import runs inside it, and leaving
                                // the using block without Complete rolls back the work enlisted in
                                // it.
                                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, settings))
                                {
                                    try
                                    {
                                        for (int i = 0; i < managers.Length; i++)
                                        {
                                            managers[i].Import(package, importDefinition);
                                        }

                                        // Reached only after the last manager succeeds; no
                                        // manager's work is committed unless all of them finish.
                                        scope.Complete();
                                    }
                                    catch (Exception e)
                                    {
                                        // A CheckoutException carried as the inner exception is
                                        // thrown on its own, so callers see the checkout error
                                        // rather than its wrapper; every other exception goes on
                                        // to the rollback handler.
                                        if (e.InnerException != null && e.InnerException is System.ComponentModel.Design.CheckoutException)
                                        {
                                            throw e.InnerException;
                                        }

                                        throw e;
                                    }
                                }
                            }
                            else
                            {
                                // Reports the failure through the completed handler with a null
                                // sender, which traces "Import of the package has failed.", then
                                // throws a separate DeploymentException with the same message to
                                // the caller.
                                DeploymentService_ImportCompleted(null,
                                    new DeploymentProcessManagerEventArgs()
                                    {
                                        Definition = importDefinition,
                                        Status = DeploymentProcessItemStatus.Failure,
                                        Error = DeploymentThrowUtil.DeploymentException("Incorrect import mode."),
                                        ItemsProcessedCount = 0
                                    });
                                throw DeploymentThrowUtil.DeploymentException("Incorrect import mode.");
                            }
                        }
                        catch
                        {
                            // Index 2 is the first SystemTablesDeploymentManager in the import
                            // array; it is handed whatever package was opened, and the original
                            // exception is then rethrown with throw; so its stack trace is kept.
                            SystemTablesDeploymentManager dbTableManager = managers[2] as SystemTablesDeploymentManager;
                            dbTableManager.RollbackSystemTables(package, importDefinition);
                            throw;
                        }
                        finally
                        {
                            // The catch runs before this finally, so the package is disposed only
                            // after any rollback has used it.
                            if (package != null)
                                package.Dispose();
                        }
                    }
                    finally
                    {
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
        /// Gets the deployment versions.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        IEnumerable<DeploymentVersion> IDeploymentService.GetDeploymentVersions(Guid workflowId)
        {
            // The version methods below each fetch the deployment data provider from the engine
            // per call and forward their arguments unchanged.
            IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

            return provider.GetDeploymentVersions(workflowId);
        }

        /// <summary>
        /// Gets the deployment version.
        /// </summary>
        /// <param name="versionId">The name.</param>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        public DeploymentVersion GetDeploymentVersion(int versionId, Guid workflowId)
        {
            IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

            return provider.GetDeploymentVersion(versionId, workflowId);
        }

        /// <summary>
        /// Adds the deployment version.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="package">The package.</param>
        /// <param name="fileName">Workflow Package file name.</param>
        public void AddDeploymentVersion(DeploymentVersion version, byte[] package, string fileName)
        {
            try
            {
                // The content type is derived from fileName by MimeTypes; the package bytes are
                // stored as given.
                string contentType = MimeTypes.GetContentType(fileName);
                IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

                provider.AddDeploymentVersion(version, package, contentType);
            }
            catch (Exception ex)
            {
                DeploymentException exception = null;

                // Any failure, including one from the content-type lookup, becomes a
                // DeploymentException. A message containing "unique index" in any case is taken as
                // a duplicate version and replaced with the VersionNameAlreadyExists resource text
                // without the original as inner exception; other errors keep their message and are
                // wrapped.
                if (ex.Message.IndexOf("unique index", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    exception = new DeploymentException(Rs.VersionNameAlreadyExists);
                }
                else
                {
                    exception = new DeploymentException(ex.Message, ex);
                }

                throw exception;
            }
        }

        /// <summary>
        /// Updates the deployment version.
        /// </summary>
        /// <param name="versionId">The name.</param>
        /// <param name="comments">The comments.</param>
        /// <param name="remarks">The remarks.</param>
        public void UpdateDeploymentVersion(int versionId, string comments, string remarks)
        {
            IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

            provider.UpdateDeploymentVersion(versionId, comments, remarks);
        }

        /// <summary>
        /// Deletes the deployment version.
        /// </summary>
        /// <param name="versionId">The name.</param>
        public void DeleteDeploymentVersion(int versionId)
        {
            IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

            provider.DeleteDeploymentVersion(versionId);
        }

        /// <summary>
        /// Gets the deployment version package.
        /// </summary>
        /// <param name="versionId">The name.</param>
        /// <param name="contentType">The content-type of the package</param>
        /// <returns></returns>
        public byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
        {
            IDeploymentDataProvider provider = WorkflowEngineExtensions.GetDataProviderWithCheck<IDeploymentDataProvider>(Engine);

            return provider.GetDeploymentVersionPackage(versionId, out contentType);
        }

        /// <summary>
        /// Validates the imported package.
        /// </summary>
        /// <param name="packagePath">path to the workflow package</param>
        /// <param name="workflowId">id of the open workflow</param>
        /// <param name="importType">import type</param>
        /// <returns></returns>
        public bool ValidateImportedPackage(string packagePath, Guid workflowId, ImportType importType)
        {
            // Starts true only for Import, and each handled type overwrites it below, so an import
            // type outside the switch returns false.
            bool isValid = importType == ImportType.Import;

            IWorkflowDefinitionService definitionService = WorkflowEngineExtensions.GetServiceWithCheck<IWorkflowDefinitionService>(Engine);

            try
            {
                // Both reads throw NullReferenceException when the workflow elements file lacks a
                // Workflow or WorkflowSpace Id node, which the catch below reports as a package
                // without a workflow.
                Guid packageWorkflowId = this.GetWorkflowIdFromPackage(packagePath);
                Guid packageWorkflowSpaceId = this.GetWorkflowSpaceIdFromPackage(packagePath);

                Workflow openedWorkflow = null;
                Workflow packageWorkflow = null;

                // Guid.Empty skips the lookup, leaving the variable null.
                if (workflowId != Guid.Empty)
                    definitionService.TryGetWorkflow(workflowId, out openedWorkflow);

                if (packageWorkflowId != Guid.Empty)
                    definitionService.TryGetWorkflow(packageWorkflowId, out packageWorkflow);

                switch (importType)
                {
                    // Import is valid only when no workflow with the package's id exists;
                    // RestoreFrom only when the package's workflow id equals the opened one;
                    // ImportAsDuplicatedWorkflow only when the opened workflow exists and sits in
                    // the same space as the package's workflow. Restoring a package of workflow A
                    // while workflow B is open therefore returns false.
                    case ImportType.Import:
                        isValid = packageWorkflow == null;
                        break;
                    case ImportType.RestoreFrom:
                        isValid = packageWorkflowId == workflowId;
                        break;
                    case ImportType.ImportAsDuplicatedWorkflow:
                        // package and imported workflows are in the same space
                        isValid = openedWorkflow != null && openedWorkflow.Space.Id == packageWorkflowSpaceId;
                        break;
                }
            }
            catch (NullReferenceException)
            {
                // Only NullReferenceException is translated; a missing workflow elements file
                // still surfaces as the DeploymentException from the package readers, and a
                // malformed id as FormatException.
                throw new DeploymentException(Rs.ExPackageDoesNotContainWorkflow);
            }

            return isValid;
        }

        /// <summary>
        /// Registers the deployment validators contained in the given assembly.
        /// </summary>
        /// <param name="assembly">The assembly containing additional validators.</param>
        public void RegisterDeploymentValidators(Assembly assembly)
        {
            // null means this service's own assembly, which OnStarted registers first.
            if (assembly == null)
                assembly = typeof(DeploymentService).Assembly;

            // Loading under the lock keeps concurrent registrations from adding to the SortedList
            // and Dictionary at the same time.
            lock (lockObject)
            {
                LoadDeploymentValidators(assembly);
            }
        }

        /// <summary>
        /// Validates the deployment package at the specified path.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="packagePath">The package path.</param>
        /// <param name="importType">The import type.</param>
        /// <param name="workflowId">The open workflow id.</param>
        /// <returns></returns>
        public bool Validate(ValidationContext context, string packagePath, ImportType importType, Guid workflowId)
        {
            // Runs the general PackageValidator first; the registered validators run only if it
            // passes.
            PackageValidator packageValidator = new PackageValidator(packagePath, importType, workflowId);

            bool succeeded = packageValidator.Validate(context);

            if (succeeded)
            {
                DeploymentValidator packageSpecificValidator = null;

                // One package is opened for all registered validators and disposed after the loop;
                // validators run in ascending order of their configured order value.
                using (DeploymentPackage deploymentPackage = GetDeploymentPackage(packagePath))
                foreach (Type validatorType in this.validatorsCache.Values)
                {
                    // Each validator type needs an instance constructor, public or not, taking
                    // exactly the package's runtime type; a new validator object is built on every
                    // Validate call.
                    packageSpecificValidator = validatorType.GetConstructor(
                                                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance
                                                            , null, new[] { deploymentPackage.GetType() } /*binder types*/, null).Invoke(new object[] { deploymentPackage }) as DeploymentValidator;

                    try
                    {
                        // &= does not short-circuit, so every validator runs even after one fails
                        // and all of them report into the same context; a FileNotFoundException
                        // from a validator is ignored and leaves the result unchanged.
                        succeeded &= packageSpecificValidator.Validate(context);
                    }
                    catch (FileNotFoundException) { }
                }
            }

            return succeeded;
        }

        /// <summary>
        /// Gets the mappings used by given definition.
        /// </summary>
        /// <param name="definition">The specific import definition.</param>
        /// <param name="mappingType">Type of the mappings to retrieve.</param>
        /// <returns>
        /// A collection of all mappings for specified both name and ID.
        /// </returns>
        [Obsolete("This method is obsolete. Use MemberMappingCollection GetMappings(ImportDefinitions definition, bool withPermissions) method instead.")]
        public MemberMappingCollection GetMappings(ImportDefinitions definition, MappingType mappingType)
        {
            // mappingType is ignored; this overload always includes permission mappings.
            return GetMappings(definition, true);
        }

        /// <summary>
        /// Gets the mappings used by given definition.
        /// </summary>
        /// <param name="definition">The specific import definition.</param>
        /// <param name="withPermissions">Indicates whether to retrieve member mappings from permissions definition.</param>
        /// <returns>
        /// A collection of all mappings for specified both name and ID.
        /// </returns>
        public MemberMappingCollection GetMappings(ImportDefinitions definition, bool withPermissions)
        {
            // A standalone ObsMappingsDeploymentManager, not wired to the trace handlers, reads
            // the mappings from a package opened through GetDeploymentPackage, which throws if the
            // definition is null or the package file is missing.
            ObsMappingsDeploymentManager manager = new ObsMappingsDeploymentManager(this) { Definition = definition };

            DeploymentPackage package = GetDeploymentPackage(definition);

            return manager.GetMappings(package, withPermissions);
        }

        /// <summary>
        /// Validates the time zone of the package against the time zone of the system.
        /// </summary>
        /// <param name="packagePath">Path of the deployment package.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>true if the time zone of the package matches the local time zone of the system; otherwise false.</returns>
        public bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage)
        {
            bool isValid = true;
            errorMessage = null;
            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                // A package that records no engine time zone is reported invalid with the softer
                // message, since the zones cannot be compared; the early return still disposes the
                // package through the using block.
                if (package.EngineTimeZone == null)
                {
                    isValid = false;
                    errorMessage = "The time zone of the package may be different than the time zone of the system."; 
                    return isValid;
                }


                // Otherwise the package's time zone is compared with the engine's current one; any
                // difference gives false with the stronger message, and matching zones leave
                // errorMessage null.
                if (package.EngineTimeZone != Engine.GetEngineTimeZone())
                {
                    isValid = false;
                    errorMessage = "The time zone of the package is different than the time zone of the system."; 
                }
            }

            return isValid;
        }

        /// <summary>
        /// Gets the jobHosts mappings used by given definition.
        /// </summary>
        /// <param name="definition">The specific import definition.</param>
        /// <returns>
        /// A collection of all jobHost mappings for specified both name and ID.
        /// </returns>
        public JobHostMappingCollection GetJobHostMappings(ImportDefinitions definition)
        {
            // Like GetMappings, a standalone JobsDeploymentManager reads the job host mappings
            // from a package opened via GetDeploymentPackage.
            JobsDeploymentManager manager = new JobsDeploymentManager(this) { Definition = definition };

            DeploymentPackage package = GetDeploymentPackage(definition);

            return manager.GetMappings(package);
        }

        /// <summary>
        /// Scripts the given objects and their dependencies through the internal data provider,
        /// then writes one DatabaseObject element for each result that passes the filter.
        /// </summary>
        void IDeploymentServiceInternal.ScriptDatabaseObjectsWithDependencies(XmlWriter writer, IEnumerable<DatabaseObject> databaseObjects, Dictionary<string, object> dataModelTables)
        {
            IEnumerable<Pair<DatabaseObject, StringCollection>> result
                = this.Engine.GetDataProviderWithCheck<IDeploymentDataProviderInternal>().ScriptDatabaseObjectsWithDependencies(databaseObjects);

            //export database objects only in case where packaging the workflow (XmlWriter != null)
            if (writer != null)
            {
                // The provider is called even when writer is null; the scripts are then discarded.
                foreach (Pair<DatabaseObject, StringCollection> scriptResult in result)
                {
                    // Kept results: any object that is neither table nor view; tables that are not
                    // non-deployment system tables and whose name is not a key of dataModelTables;
                    // views that are not non-deployment system views. A table named in
                    // dataModelTables is therefore skipped here, while an object of any other type
                    // is always written.
                    if ((scriptResult.First.DatabaseObjectType != DatabaseObjectType.Table && scriptResult.First.DatabaseObjectType != DatabaseObjectType.View)
                        || (scriptResult.First.DatabaseObjectType == DatabaseObjectType.Table
                                && !Util.CheckIfNonDeploymentSystemTable(scriptResult.First.Name) && !dataModelTables.ContainsKey(scriptResult.First.Name))
                            || (scriptResult.First.DatabaseObjectType == DatabaseObjectType.View
                                && !Util.CheckIfNonDeploymentSystemView(scriptResult.First.Name)))
                    {
                        writer.WriteStartElement(Rs.XmlElementDatabaseObject);
                        writer.WriteAttributeString(Rs.XmlAttributeName, scriptResult.First.Name);
                        writer.WriteAttributeString(Rs.XmlAttributeSchema, scriptResult.First.Schema);
                        writer.WriteAttributeString(Rs.XmlAttributeType, scriptResult.First.DatabaseObjectType.ToString());
                        // Each script in the result becomes its own SqlScript element holding the
                        // text as CDATA, so SQL containing < or & needs no escaping.
                        writer.WriteStartElement(Rs.XmlElementSqlScripts);

                        foreach (string s in scriptResult.Second)
                        {
                            writer.WriteStartElement(Rs.XmlElementSqlScript);
                            writer.WriteCData(s);
                            writer.WriteEndElement();
                        }

                        // The two end calls close SqlScripts and then DatabaseObject, matching the
                        // two start calls above.
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the table schema of a given <paramref name="tableName"/>.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The table schema.</returns>
        DbTableSchema IDeploymentServiceInternal.GetTableSchema(string tableName)
        {
            IDeploymentDataProviderInternal provider = this.Engine.GetDataProviderWithCheck<IDeploymentDataProviderInternal>();

            return provider.GetTableSchema(tableName);
        }

        /// <summary>
        /// Opens the package only for the duration of the scan and returns the list built by the
        /// package overload.
        /// </summary>
        IEnumerable<string> IDeploymentServiceInternal.FindMissingExtensions(string packagePath)
        {
            IEnumerable<string> missingExtensions = null;

            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                missingExtensions = ((IDeploymentServiceInternal)this).FindMissingExtensions(package);
            }

            return missingExtensions;
        }

        /// <summary>
        /// Scans the workflow elements file node by node and collects the local name of each
        /// element starting with Extension_ (any case) that equals no installed extension's
        /// PropertyAccessorName exactly; without that file the list is empty.
        /// </summary>
        IEnumerable<string> IDeploymentServiceInternal.FindMissingExtensions(DeploymentPackage package)
        {
            List<string> missingExtensions = new List<string>();

            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                IWorkflowDefinitionService definitionService = this.Engine.GetService<IWorkflowDefinitionService>();

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    while (reader.Read())
                    {
                        // MoveToContent skips whitespace, comments and similar nodes so LocalName
                        // is read from a content node.
                        reader.MoveToContent();
                        if (reader.LocalName.StartsWith("Extension_", StringComparison.InvariantCultureIgnoreCase)) //with a prefix to be backward compatible
                        {
                            //search for the extension in the list
                            var extension = definitionService.ExtensionManager.Extensions.FirstOrDefault(ext => reader.LocalName == ext.PropertyAccessorName);
                            if (extension == null)
                                missingExtensions.Add(reader.LocalName);
                        }
                    }
                }
            }

            return missingExtensions;
        }

        bool IDeploymentServiceInternal.CheckForMissingExtensions(string packagePath)
        {
            bool existsMissingExtensions = false;

            using (DeploymentPackage package = new DeploymentPackage(packagePath, true))
            {
                existsMissingExtensions = ((IDeploymentServiceInternal)this).CheckForMissingExtensions(package);
            }

            return existsMissingExtensions;
        }

        /// <summary>
        /// Same scan as FindMissingExtensions, but names are compared ignoring case and the result
        /// is just whether any extension is missing; false when the file is absent or every
        /// Extension_ element is matched.
        /// </summary>
        bool IDeploymentServiceInternal.CheckForMissingExtensions(DeploymentPackage package)
        {
            bool existsMissingExtensions = false;

            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                IWorkflowDefinitionService definitionService = this.Engine.GetService<IWorkflowDefinitionService>();

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    // The flag is tested before each Read, so the scan ends right after the first
                    // unmatched extension.
                    while (!existsMissingExtensions && reader.Read())
                    {
                        reader.MoveToContent();

                        if (reader.LocalName.StartsWith("Extension_", StringComparison.InvariantCultureIgnoreCase)) //with a prefix to be backward compatible
                        {
                            //search for the extension in the list
                            var extension = definitionService.ExtensionManager.Extensions.FirstOrDefault(ext => reader.LocalName.Equals(ext.PropertyAccessorName, StringComparison.OrdinalIgnoreCase));
                            if (extension == null)
                                existsMissingExtensions = true;
                        }
                    }
                }
            }

            return existsMissingExtensions;
        }

        DataSet IDeploymentServiceInternal.GetJobs(IEnumerable<string> jobNames)
        {
            IDeploymentDataProviderInternal provider = Engine.GetDataProviderWithCheck<IDeploymentDataProviderInternal>();

            return provider.GetJobs(jobNames);
        }

        DeploymentVersion IDeploymentServiceInternal.GetDeploymentVersion(string name, Guid workflowId)
        {
            IDeploymentDataProviderInternal provider = Engine.GetDataProviderWithCheck<IDeploymentDataProviderInternal>();

            return provider.GetDeploymentVersion(name, workflowId);
        }

        Guid IDeploymentServiceInternal.ImportedWorkflowId { get; set; }

        /// <summary>
        /// Checks for missing extensions.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        public bool CheckForMissingExtensions(string packagePath)
        {
            // Public entry point that opens the package at packagePath for the check and disposes
            // it afterwards.
            return ((IDeploymentServiceInternal)this).CheckForMissingExtensions(packagePath);
        }

        /// <summary>
        /// Gets the deployment package from definition.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <returns></returns>
        internal DeploymentPackage GetDeploymentPackage(ImportDefinitions definition)
        {
            // A null definition is reported as a definition of the wrong type; otherwise the
            // package at its PackagePath is opened.
            DeploymentPackage package = null;

            if (definition != null)
            {
                package = GetDeploymentPackage(definition.PackagePath);
            }
            else
            {
                throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definitions should be of type {0}.", typeof(ImportDefinitions).Name));
            }

            return package;
        }

        /// <summary>
        /// Gets the deployment package.
        /// </summary>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        internal DeploymentPackage GetDeploymentPackage(string packagePath)
        {
            // The returned package is open and owned by the caller, who must dispose it; Import
            // does so in its finally and Validate through a using block. A path that does not
            // exist raises a DeploymentException naming the path.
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
        /// Load the Deployment Validators from a given assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        private void LoadDeploymentValidators(Assembly assembly)
        {
            // Parses the assembly's DeploymentValidators.xml resource and adds each validator
            // element's type to the caches under its order attribute.
            XDocument doc = null;
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(this.GetDeploymentValidatorsResourceStream(assembly)))
            {
                doc = XDocument.Load(reader);
            }

            if (doc != null)
            {
                // Only direct validator children of the root, in no namespace, are read; each must
                // carry both order and type attributes.
                IEnumerable<XElement> validators = doc.Root.Elements("validator");

                int order = 0;
                Type type = null;

                foreach (var elm in validators)
                {
                    // TryParse writes 0 when the order does not parse, so the reused variable
                    // never carries a previous element's order, and 0 then excludes the entry.
                    int.TryParse(elm.Attribute("order").Value, out order);
                    // Type.GetType returns null for a name it cannot resolve, and for a name
                    // without an assembly part it searches only the calling assembly and the core
                    // library; such entries are skipped.
                    type = Type.GetType(elm.Attribute("type").Value);

                    // Skipped entries: order 0, an unresolved type, or a type already registered.
                    // A new type whose order is already taken makes SortedList.Add throw
                    // ArgumentException, ending the load with the earlier entries kept.
                    if (order != 0 && type != null && !this.distinctsValidators.ContainsKey(type))
                    {
                        this.validatorsCache.Add(order, type);
                        this.distinctsValidators.Add(type, type);
                    }
                }
            }

        }

        /// <summary>
        /// Gets the stream of the Deployment Validators resource file.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private Stream GetDeploymentValidatorsResourceStream(Assembly assembly)
        {

            // Matched by suffix, ignoring case, because manifest resource names carry a namespace
            // prefix; the first match in GetManifestResourceNames order is used.
            string resourceFileName = "DeploymentValidators.xml";

            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(resourceFileName, StringComparison.InvariantCultureIgnoreCase))
                    return assembly.GetManifestResourceStream(resourceName);
            }

            // An assembly without the resource makes registration throw, which OnStarted swallows
            // only for the connector assembly.
            throw DeploymentThrowUtil.ResourceFileDoesNotExist(resourceFileName, assembly);

        }

    }
}
