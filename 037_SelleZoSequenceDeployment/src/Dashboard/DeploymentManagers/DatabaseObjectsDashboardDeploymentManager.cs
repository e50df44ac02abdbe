/*
 * Moves dashboard-related database content between a live system and a deployment package, in both
 * directions. Export writes two XML files into the package: scripts for the selected stored
 * procedures, and the user data models reached from the list fields of the selected dashboard
 * filters, along with each model's table rows as separate XML files. Import reads the stored
 * procedure scripts and runs them, applies the data model structures, and then loads the saved
 * rows back into their tables. The userDataModelsToExport field is rebuilt by every Export call
 * and is shared by the collection, recursion and serialization steps. The inherited
 * CountProcessedItems counter feeds the completion events that both Export and Import raise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Deployment.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers
{
    /// <summary>
    /// Export and Import each run their steps in a fixed order, and each raises one completion
    /// event with a Success or Failure status. On failure the exception is rethrown after the
    /// event.
    /// </summary>
    sealed class DatabaseObjectsDashboardDeploymentManager : DashboardDeploymentManager
    {
        /// <summary>
        /// Used as a set of namespaces; the values are always null. Keys are added only for
        /// containers whose namespace scheme is "user", so only those models get serialized.
        /// </summary>
        Dictionary<EntityNamespace, Object> userDataModelsToExport;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseObjectsDashboardDeploymentManager"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal DatabaseObjectsDashboardDeploymentManager(DashboardDeploymentService service) : base(service)
        {
        }

        /// <summary>
        /// Exports the specified parameters.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The parameters.</param>
        internal override void Export(DeploymentPackage package, DashboardExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                // Reset on each export so models collected by an earlier call are not exported
                // again.
                userDataModelsToExport = new Dictionary<EntityNamespace, Object>();

                // Stored procedures go out before data models; each step writes its own package
                // file and adds to CountProcessedItems.
                ExportStoredProcedures(package, definition);
                ExportListFieldsDataSources(package, definition);

                OnExportCompleted(
                    new DeploymentProcessManagerEventArgs
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    });

            }
            catch (Exception ex)
            {
                OnExportCompleted(
                    new DeploymentProcessManagerEventArgs
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    });

                // Bare throw keeps the original stack trace after the failure event has reported
                // the partial item count.
                throw;
            }
        }

        /// <summary>
        /// Builds the lookup from a query's command text to the user namespace that owns it.
        /// Reference queries are left out, so only queries a model defines itself are mapped. If
        /// two models use the same command text, the later one overwrites the earlier one.
        /// </summary>
        private void LoadUserDataModels(IEntityDataModelService service, IEntityModelWorkspace workspace, Dictionary<string, EntityNamespace> tableNameToDataModelMappings)
        {
            foreach (var dataModelInfo in service.GetUserNamespaces())
            {
                var dataModel = service.GetDataModel(dataModelInfo);

                foreach (var query in dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.Queries.Where(q => !q.IsReference))
                {
                    if (query.DataSource.UnderlinedDataSource is DbDataSourceDefinition)
                    {
                        var commandText = (query.DataSource.UnderlinedDataSource as DbDataSourceDefinition).CommandText;
                        tableNameToDataModelMappings[commandText] = dataModelInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Produces one XML element per definition item of type "Stored Procedure", holding its
        /// name, its type and every script the service returns. Each script is written as CDATA so
        /// SQL text with angle brackets or ampersands survives unescaped.
        /// </summary>
        private void ExportStoredProcedures(DeploymentPackage package, DashboardExportDefinition definition)
        {
            var dashboardFilterDefinitions = definition.Items.Where(item => item.Type == "Stored Procedure");

            using (var memoryStream = new System.IO.MemoryStream())
            {
                using (var writer = XmlWriter.Create(memoryStream))
                {
                    writer.WriteStartElement(Rs.XmlElementDatabaseObjects);

                    foreach (var definitionItem in dashboardFilterDefinitions)
                    {
                        writer.WriteStartElement(Rs.XmlElementDatabaseObject);
                        writer.WriteAttributeString(Rs.XmlAttributeName, definitionItem.Name);
                        writer.WriteAttributeString(Rs.XmlAttributeType, DatabaseObjectType.StoredProcedure.ToString());

                        writer.WriteStartElement(Rs.XmlElementSqlScripts);
                        // A procedure can yield several scripts; ImportDatabaseObjects reads them
                        // back in document order and runs them together.
                        foreach (string script in ((IDashboardDeploymentServiceInternal)Service).ScriptStoredProcedure(definitionItem.Name))
                        {
                            writer.WriteStartElement(Rs.XmlElementSqlScript);
                            writer.WriteCData(script);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                        // Counts one item per procedure, however many scripts it has.
                        CountProcessedItems++;
                    }

                    writer.WriteEndElement();
                }

                memoryStream.Flush();
                // The writer is disposed first so its buffered output reaches the stream, and
                // rewinding means the package reads the content from the start instead of from the
                // end.
                memoryStream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameDatabaseObjects, memoryStream);
            }
        }

        /// <summary>
        /// Finds the data models behind the list fields of the selected dashboard filters and
        /// exports them. Filters that the monitoring service cannot find are skipped without an
        /// error.
        /// </summary>
        private void ExportListFieldsDataSources(DeploymentPackage package, DashboardExportDefinition definition)
        {
            var dataModelService = Service.Engine.GetService<IEntityModelWorkspace>();
            var serverDataModelService = Service.Engine.GetService<IEntityDataModelService>();

            var tableNameToDataModelMappings = new Dictionary<string, EntityNamespace>();

            var dashboardFilterDefinitions = definition.Items.Where(item => item.Type == "Dashboard Filter");
            var monitoringService = Service.Engine.GetServiceWithCheck<IMonitoringService>();
            var filters = new List<DashboardFilter>();
            foreach (var filterDefinition in dashboardFilterDefinitions)
            {
                var filter = monitoringService.GetDashboardFilter(filterDefinition.Id);
                if (filter != null)
                {
                    filters.Add(filter);
                }
            }

            var formsQuery = from df in filters
                             select df.Form;

            var fieldsQuery = from form in formsQuery
                              from field in form.Fields
                              select field;

            // This query is deferred, so GetDataModelNamespace runs only when the loop below
            // enumerates it. By then the mapping has been filled, and userDataModelsToExport
            // reflects models already collected during the same loop.
            var listFieldsQuery = from lf in fieldsQuery.OfType<ListField>()
                                  let DataModelNs = GetDataModelNamespace(lf, tableNameToDataModelMappings)
                                  where DataModelNs != null
                                  select DataModelNs;

            // Must run before the query is enumerated; with an empty mapping every list field
            // would resolve to null and no models would be exported.
            LoadUserDataModels(serverDataModelService, dataModelService, tableNameToDataModelMappings);

            // The same namespace can come from several list fields; GetDataModelNamespace returns
            // null once it is already collected, and the recursion checks again.
            foreach (var DataModelNs in listFieldsQuery.Where(ns => ns != null))
            {
                GetAllUserDataModelsToExport(DataModelNs, dataModelService, serverDataModelService);
            }
            
            // Runs even when nothing was collected, so the package always gets a user data models
            // file, possibly with an empty root element.
            ExportUserDataModels(package);
        }

        /// <summary>
        /// Resolves a list field to a user namespace only when the field reads a table through the
        /// default connection and that table name is a key in the mapping. It returns null for any
        /// other data source, for an unknown table, or for a namespace that is already in
        /// userDataModelsToExport.
        /// </summary>
        private EntityNamespace GetDataModelNamespace(ListField lf, Dictionary<string, EntityNamespace> tableNameToDataModelMappings)
        {
            var listFieldTableDataSource = lf.DataSource as DbTableDataSourceDefinition;
            if (listFieldTableDataSource != null && listFieldTableDataSource.UseDefaultConnection)
            {
                //Try to find the corresponding DataModel
                if (tableNameToDataModelMappings.ContainsKey(listFieldTableDataSource.TableName))
                {
                    var DataModelNs = tableNameToDataModelMappings[listFieldTableDataSource.TableName];
                    if (!userDataModelsToExport.ContainsKey(DataModelNs))
                    {
                        return DataModelNs;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Entry point by namespace; the overload below does the recursive walk over referenced
        /// models.
        /// </summary>
        private void GetAllUserDataModelsToExport(EntityNamespace ns, IEntityModelWorkspace workspace, IEntityDataModelService service)
        {
            var dataModel = service.GetDataModel(ns);

            GetAllUserDataModelsToExport(dataModel, workspace);
        }

        /// <summary>
        /// Adds the model's own namespace if it is a user model and then follows its reference
        /// queries into other user models. Because the walk only continues into models not yet
        /// present, models that reference each other in a cycle are each visited only once.
        /// </summary>
        private void GetAllUserDataModelsToExport(EntityDataModel dataModel, IEntityModelWorkspace workspace)
        {
            var model = dataModel.EntityModelFactory.GetModel(workspace);
            var container = model.DefaultContainer;

            if (!userDataModelsToExport.ContainsKey(container.Namespace))
            {
                if (container.Namespace.Scheme == "user")
                {
                    // Non-user containers are walked but never stored, so they are never
                    // serialized.
                    userDataModelsToExport.Add(container.Namespace, null);
                }

                var referenceQuery = model.DefaultContainer.Queries.Where(q => q.IsReference);

                foreach (var query in referenceQuery)
                {
                    var virtualDataModelContainer = query.DataSource.Container;
                    // Only referenced user models are followed; references into other schemes stop
                    // here.
                    if (virtualDataModelContainer.Namespace.Scheme == "user")
                    {
                        GetAllUserDataModelsToExport(virtualDataModelContainer.Model.DataModel, workspace);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes every collected model under one root element and, for each model, also writes
        /// its table contents as separate package files.
        /// </summary>
        private void ExportUserDataModels(DeploymentPackage package)
        {
            var dataModelService = Service.Engine.GetService<IEntityDataModelService>();
            var dataModelWorkspaceService = Service.Engine.GetService<IEntityModelWorkspace>();

            var serializer = new EntityModelWorkspaceService.DataModelSerializer();
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(memoryStream))
                {
                    writer.WriteStartElement(Rs.XmlElementUserDataModels);
                    // Enumeration order is the dictionary's key order, and the import side reads
                    // the models back in the same element order.
                    foreach (var dataModelInfo in userDataModelsToExport.Keys)
                    {
                        var dataModel = dataModelService.GetDataModel(dataModelInfo);
                        // If the model is not an EntityModelWorkspaceDataModel, the as-cast gives
                        // null to the serializer.
                        serializer.Serialize(writer, dataModel as EntityModelWorkspaceDataModel);

                        ExportUserDataModelContent(package, dataModel, dataModelWorkspaceService);

                        CountProcessedItems++;
                    }
                    writer.WriteEndElement();
                }

                memoryStream.Flush();
                memoryStream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameUserDataModels, memoryStream);
            }
        }

        /// <summary>
        /// For each table data source in the model, the rows are read through a table executor.
        /// They are saved with their schema so the types can be restored on import, and each file
        /// is stored under FieldsData and named after the command text.
        /// </summary>
        private void ExportUserDataModelContent(DeploymentPackage package, EntityDataModel dataModel, IEntityModelWorkspace workspace)
        {
            var tableDataSources = dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.DataSources.Select(ds => ds.UnderlinedDataSource).OfType<DbTableDataSourceDefinition>();

            foreach (var tableDataSource in tableDataSources)
            {
                var dataSourceExecutor = DbDataSourceExecutorFactory.CreateDataSourceExecutor(tableDataSource) as IDbTableDataSourceExecutor;

                var dataTable = new DataTable(tableDataSource.CommandText);

                // Data sources whose executor is not a table executor are skipped, and no file is
                // written for them.
                if (dataSourceExecutor != null)
                {
                    // Loads every row with an empty parameter set.
                    dataSourceExecutor.LoadDataTable(dataTable, new Dictionary<string, object>());

                    using (var dataTableStream = new MemoryStream())
                    {
                        // WriteSchema embeds the column definitions so that ReadXml on import
                        // rebuilds typed columns.
                        dataTable.WriteXml(dataTableStream, XmlWriteMode.WriteSchema);
                        dataTableStream.Flush(); dataTableStream.Position = 0;

                        package.AddFile(tableDataSource.CommandText + ".xml", "FieldsData", dataTableStream);
                    }
                }
            }
        }

        /// <summary>
        /// Imports the specified parameters.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The parameters.</param>
        internal override void Import(DeploymentPackage package, DashboardImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                // Stored procedures are created before data models are processed; if the
                // procedures fail, no model is touched.
                ImportDatabaseObjects(package, definition);
                ImportDataModels(package, definition);

                OnImportCompleted(
                    new DeploymentProcessManagerEventArgs
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    });
            }
            catch (Exception ex)
            {
                OnImportCompleted(
                    new DeploymentProcessManagerEventArgs
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    });

                throw;
            }
        }

        /// <summary>
        /// Reads the database objects file and runs the scripts for each stored procedure through a
        /// manager on the default connection. With Overwrite off, a procedure that already exists
        /// is reported as skipped, with a Success status, and its scripts are not run.
        /// </summary>
        private void ImportDatabaseObjects(DeploymentPackage package, DashboardImportDefinition definition)
        {
            XDocument doc = null;
            // No FileExists check is made here, unlike ImportDataModels, so the package must
            // contain this file.
            using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDatabaseObjects)))
            {
                doc = XDocument.Load(reader);
            }

            using (var manager = DbExtensions.CreateDataObjectManager(DbConnectionDefinition.GetDefaultConnection()))
            {
                foreach (var item in doc.Descendants(Rs.XmlElementDatabaseObject))
                {
                    // The type attribute holds the enum name written at export; Enum.Parse throws
                    // on an unknown value, which ends the import through the Failure path. Only
                    // StoredProcedure has a branch; other types are read and ignored.
                    var objType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), item.Attribute(Rs.XmlAttributeType).Value);
                    var name = item.Attribute(Rs.XmlAttributeName).Value;
                    var scriptsBuilder = new List<string>();

                    if (objType == DatabaseObjectType.StoredProcedure)
                    {
                        if (definition.Overwrite == false && manager.IsStoredProcedureExists(name))
                        {
                            OnItemImportSkipped(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = name, ItemType = objType.ToString(), Definition = definition });
                        }
                        else
                        {
                            foreach (var scriptItem in item.Descendants(Rs.XmlElementSqlScript))
                            {
                                scriptsBuilder.Add(scriptItem.Value);
                            }

                            manager.CreateStoredProcedureFromScript(scriptsBuilder.ToArray());

                            // Only procedures that were actually created are counted; skipped ones
                            // are not.
                            CountProcessedItems++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the package has no user data models file. Otherwise it collects import
        /// entries and applies all structures in one ModifyDataModels call before loading any table
        /// data. Data is loaded only for entries flagged for it, each with its own overwrite flag.
        /// </summary>
        private void ImportDataModels(DeploymentPackage package, DashboardImportDefinition definition)
        {
            if (package.FileExists(Rs.FileNameUserDataModels))
            {
                var dataModelService = Service.Engine.GetService<IEntityDataModelService>();
                var dataModelWorkspaceService = Service.Engine.GetService<IEntityModelWorkspace>();

                var dataModels = ImportUserDataModels(package, definition);
                // This list reads the same file and the same elements as ImportUserDataModels,
                // with structure only, no data and no overwrite.
                dataModels.AddRange(ImportExternalDataModels(package, definition));

                dataModelService.ModifyDataModels(dataModels.Where(info => info.ImportStructure).Select(info => info.DataModel));

                foreach (var info in dataModels.Where(info => info.ImportData))
                {
                    ImportDataModelData(info.DataModel, dataModelWorkspaceService, package, info.Overwrite);
                }
            }
        }

        /// <summary>
        /// Deserializes each model element in the metadata XML namespace into an import entry that
        /// takes both structure and data and uses the definition's Overwrite flag. A ready message
        /// is raised for each model before any of them is applied.
        /// </summary>
        private List<EntityDataModelImportInfo> ImportUserDataModels(DeploymentPackage package, DashboardImportDefinition definition)
        {
            var serializer = new EntityModelWorkspaceService.DataModelSerializer();
            EntityNamespace lastUserDataModelName = null;
            var dataModels = new List<EntityDataModelImportInfo>();
            try
            {
                // The element lookups below match only elements in this XML namespace; elements in
                // any other namespace are not found and yield no entries.
                XNamespace sequenceNameSpace = "http://pmnsoft.com/sequence/2008/03/metadata";
                XDocument doc = null;

                using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameUserDataModels)))
                {
                    doc = XDocument.Load(reader);
                }

                foreach (var udmDefinition in doc.Root.Elements(sequenceNameSpace + Rs.XmlElementEntityModelWorkspaceDataModel))
                {
                    // Remembered outside the loop so that the failure event can name the model
                    // that was being processed. If the failure happens before the first element,
                    // the name is still null.
                    lastUserDataModelName = (EntityNamespace)udmDefinition.Element(sequenceNameSpace + Rs.XmlElementEntityModelNamespace).Value;
                    
                    var dataModel = serializer.Deserialize(udmDefinition.ToString());
                    
                    var importStructure = true;
                    var importData = true; 
                    var overwrite = definition.Overwrite;
                    dataModel.EntityModelNamespace = (string)lastUserDataModelName; //Assign the namespace from the original package.
                    
                    var dataModelInfo = new EntityDataModelImportInfo(dataModel, importStructure, importData, overwrite);
                    
                    dataModels.Add(dataModelInfo);

                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { CustomMessage = string.Format(@"UserDataModel {0} is ready for import.", lastUserDataModelName) });
                }
            }
            catch (Exception exp)
            {
                // Reports the failure and rethrows, so ImportDataModels stops before
                // ModifyDataModels and nothing from this file is applied.
                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = (string)lastUserDataModelName, Definition = definition, ItemType = "UserDataModel", Error = exp });
                throw;
            }

            return dataModels;
        }

        /// <summary>
        /// Reads the same user data models file again and builds entries flagged for structure
        /// only, with no data and no overwrite. On failure it reports an ExternalDataModel item and
        /// rethrows.
        /// </summary>
        private List<EntityDataModelImportInfo> ImportExternalDataModels(DeploymentPackage package, DashboardImportDefinition definition)
        {
            var serializer = new EntityModelWorkspaceService.DataModelSerializer();
            EntityNamespace lastDataModelName = null;
            var dataModels = new List<EntityDataModelImportInfo>();
            try
            {
                XNamespace sequenceNameSpace = "http://pmnsoft.com/sequence/2008/03/metadata";
                XDocument doc = null;

                using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameUserDataModels)))
                {
                    doc = XDocument.Load(reader);
                }

                foreach (var edmDefinition in doc.Root.Elements(sequenceNameSpace + Rs.XmlElementEntityModelWorkspaceDataModel))
                {
                    lastDataModelName = (EntityNamespace)edmDefinition.Element(sequenceNameSpace + Rs.XmlElementEntityModelNamespace).Value;
                    var dataModel = serializer.Deserialize(edmDefinition.ToString());
                    var dataModelInfo = new EntityDataModelImportInfo(dataModel, true, false, false); //External DataModels are imported without their data.
                    
                    dataModels.Add(dataModelInfo);
                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { CustomMessage = string.Format(@"ExternalDataModel {0} is ready for import.", lastDataModelName) });
                }
            }
            catch (Exception exp)
            {
                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = (string)lastDataModelName, Definition = definition, ItemType = "ExternalDataModel", Error = exp });
                throw;
            }
            return dataModels;
        }

        /// <summary>
        /// Loads saved rows for every table data source in the model. One imported event is raised
        /// per table, including tables for which ImportTableData found no file.
        /// </summary>
        private void ImportDataModelData(EntityDataModel dataModel, IEntityModelWorkspace workspace, DeploymentPackage package, bool overwrite)
        {
            var tableDataSources = dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.DataSources.Select(ds => ds.UnderlinedDataSource).OfType<DbTableDataSourceDefinition>();

            foreach (var tableDataSource in tableDataSources)
            {
                ImportTableData(tableDataSource, package, overwrite);

                // Uses the inherited Definition property rather than a definition parameter.
                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = tableDataSource.TableName, Definition = this.Definition, ItemType = "TableData" });
            }
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket: "a]b" becomes "[a]]b]", and
        /// null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Replaces every non-word character with an underscore so the name is a valid parameter:
        /// "First Name" becomes "First_Name". Distinct names can map to the same result, for
        /// example "a b" and "a-b".
        /// </summary>
        private static string ToParameterName(string name)
        {
            return Regex.Replace(name ?? string.Empty, @"[^\w]", "_");
        }

        /// <summary>
        /// Rebuilds a table from its XML file and writes the rows through a data adapter whose
        /// insert command deletes any row with the same fldId and then inserts the row. Identity
        /// insert is switched on around the load when the table has an identity. When overwrite is
        /// set, all existing rows are deleted first.
        /// </summary>
        private void ImportTableData(DbTableDataSourceDefinition ds, DeploymentPackage package, bool overwrite)
        {
            // The file is looked up by TableName under FieldsData, while export names it by
            // CommandText; the table is imported only when this path exists.
            if (package.FileExists(@"FieldsData\" + ds.TableName + ".xml"))
            {
                using (var dataTableStream = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(@"FieldsData\" + ds.TableName + ".xml")))
                {
                    var table = new DataTable(ds.TableName);
                    // ReadXml leaves the loaded rows in the Added state, which is why
                    // adapter.Update below runs the insert command once for each row.
                    table.ReadXml(dataTableStream);

                    // The connection comes from the configured database, not from the default
                    // connection definition used for stored procedures.
                    var provider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
                    var cmd = provider.CreateCommandByCommandType(CommandType.Text, string.Empty);

                    var quotedTableName = QuoteIdentifier(ds.TableName);

                    // IDENT_CURRENT returns NULL for a table without an identity column, and
                    // ISNULL turns that into -1. The quoted name is also escaped for the string
                    // literal, so a name such as o'x becomes '[o''x]'.
                    cmd.CommandText = string.Format("SELECT ISNULL(IDENT_CURRENT ('{0}'), -1)", quotedTableName.Replace("'", "''"));
                    var identityCurrent = Convert.ToInt32(provider.ExecuteScalar(cmd));
                    cmd.Parameters.Clear();

                    // Explicit identity values from the file can only be inserted while
                    // IDENTITY_INSERT is on for the table.
                    if (identityCurrent != -1)
                    {
                        cmd.CommandText = string.Format("SET IDENTITY_INSERT {0} ON", quotedTableName);
                        provider.ExecuteNonQuery(cmd);
                    }

                    // With overwrite, every existing row is removed, not only the rows that appear
                    // in the file.
                    if (overwrite)
                    {
                        cmd.CommandText = string.Format("DELETE FROM {0}", quotedTableName);
                        provider.ExecuteNonQuery(cmd);
                    }

                    var adapter = provider.GetDataAdapter();

                    //********************************************
                    //* Build the insert command for the adapter *
                    //********************************************
                    adapter.InsertCommand = cmd;

                    // Maps each column name to a DbType, and the map drives both the SQL text and
                    // the parameters. Column order follows the table, so the column list and the
                    // value list line up.
                    var dataTypes = new Dictionary<string, DbType>();
                    foreach (DataColumn column in table.Columns)
                    {
                        dataTypes.Add(column.ColumnName, DbTypeConvertor.ToDbType(column.DataType));
                    }

                    // For columns fldId and First Name the result is: DELETE FROM [T] WHERE
                    // [fldId] = @fldId; INSERT INTO [T] ([fldId],[First Name]) VALUES
                    // (@fldId,@First_Name). The DELETE makes each row replace any existing row
                    // with the same key, and it relies on the table having a column named fldId.
                    adapter.InsertCommand.CommandText = string.Format(
                        "DELETE FROM {0} WHERE [{1}] = @{1};\n INSERT INTO {0} ({2}) VALUES (@{3})",
                        quotedTableName,
                        "fldId",
                        string.Join(",", dataTypes.Keys.Select(QuoteIdentifier).ToArray()),
                        string.Join(",@", dataTypes.Keys.Select(ToParameterName).ToArray()));

                    foreach (var colInfo in dataTypes)
                    {
                        // The parameter name must match the text produced above, so it goes
                        // through ToParameterName as well. SourceColumn then binds each row's
                        // value by the original column name.
                        var parameter = provider.CreateInParameter(ToParameterName(colInfo.Key), colInfo.Value, -1, DBNull.Value);
                        parameter.SourceColumn = colInfo.Key;

                        adapter.InsertCommand.Parameters.Add(parameter);
                    }

                    //********************************************
                    //* Update the data to the table             *
                    //********************************************
                    adapter.Update(table);

                    //*****************************************************
                    //*  Fix identity seed after this table data import   *
                    //*****************************************************
                    cmd.Parameters.Clear();

                    // Switches identity insert back off under the same condition that turned it
                    // on. If an earlier statement throws, this step does not run.
                    if (identityCurrent != -1)
                    {
                        cmd.CommandText = string.Format("SET IDENTITY_INSERT {0} OFF", quotedTableName);
                        provider.ExecuteNonQuery(cmd);
                    }
                }
            }
        }
    }
}
