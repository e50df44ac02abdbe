/*
 * Builds and restores deployment packages that carry the database objects a data stream uses. On
 * export, each data source's named database objects and the entity data models it reaches are
 * gathered into three set-like dictionaries. The server scripts those objects with their
 * dependencies into one package file, and the user and external models and their table contents go
 * into others. On import, the package is listed as a tree of selectable items and filtered by the
 * caller's choices. Each selected object's script is then run, and table rows are reloaded. Export
 * must fill the dictionaries before they are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
    /// <summary>
    /// Export/Import the database objects and its dependencies which are in use by a given datastream object.
    /// </summary>
    internal sealed class DatabaseObjectsWithDependenciesDataStreamDeploymentManager : DeploymentManager
    {
        /// <summary>
        /// Used as a set: keys are the namespaces of "user" models already visited, and the values
        /// are always null. It is recreated at the start of each Export and read later by
        /// ExportUserDataModels, so it must be filled before that call.
        /// </summary>
        Dictionary<EntityNamespace, object> userDataModelsToExport;
        /// <summary>
        /// Set of model namespaces visited while collecting default-connection views. It also stops
        /// recursion over model references. Any scheme is recorded, but ExportExternalDataModels
        /// serializes only keys whose scheme starts with "ext".
        /// </summary>
        Dictionary<EntityNamespace, object> externalDataModelsToExport;
        /// <summary>
        /// Set of table and view names found in the traversed data models. Values are always null.
        /// It is passed to the scripting service with the object list, and it is reset on each
        /// Export.
        /// </summary>
        Dictionary<string, object> dataModelTables;

        internal DatabaseObjectsWithDependenciesDataStreamDeploymentManager(DataStreamDeploymentService service)
            : base(service)
        {
        }

        protected override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Export DataStream and its content
        /// </summary>
        /// <param name="package">Deployment package object.</param>
        /// <param name="definition"><see cref="DataStreamExportDefinition"/> definition object.</param>
        internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition)
        {
            // Both checks run before the started event, so a null argument raises no export
            // events.
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                // The started and completed events report the same definition. Every path out of
                // the try block raises the completed event exactly once, with Success or Failure.
                OnExportStarted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                // Fresh sets on every call, so objects and models gathered by an earlier export on
                // this instance do not leak into the next package.
                userDataModelsToExport = new Dictionary<EntityNamespace, object>();
                externalDataModelsToExport = new Dictionary<EntityNamespace, object>();
                dataModelTables = new Dictionary<string, object>();
                // The whole catalog is read once and reused for every name lookup below. Each row
                // is expected to carry Name, DatabaseObjectTypes, Schema and Urn columns.
                EnumerableRowCollection<DataRow> allDbObjects = GetDatabaseObjectsList().AsEnumerable();

                List<DatabaseObject> dbObjects = new List<DatabaseObject>();
                // Collecting the stream's objects also fills the three dictionaries as a side
                // effect. This has to happen before scripting and before the data-model export
                // steps.
                dbObjects.AddRange(this.ExportDataStreamDatabaseObjects(package, definition, allDbObjects));

                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                    {
                        // The root element wraps whatever the service writes, so the package file
                        // always has a single root, even when no objects were found.
                        xmlWriter.WriteStartElement(Rs.XmlElementDatabaseObjects);
                        ((IDataStreamDeploymentServiceInternal)Service).ScriptDatabaseObjectsWithDependencies(xmlWriter, dbObjects.Distinct(), dataModelTables);
                        // The inner using disposes the writer, which flushes its buffered output
                        // into the memory stream. Rewinding before that point would hand AddFile a
                        // truncated document.
                        xmlWriter.WriteEndElement();
                    }

                    stream.Flush();

                    // Rewinds to the start so AddFile reads the whole XML document rather than
                    // nothing from the end position.
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameDatabaseObjects, stream);
                }

                // The user models are written before the external ones. Each step reads only the
                // dictionaries filled above and adds its own package file.
                this.ExportUserDataModels(package);
                this.ExportExternalDataModels(package);

                OnExportCompleted(new DeploymentProcessManagerEventArgs
                 {
                     ItemsProcessedCount = CountProcessedItems,
                     Definition = definition,
                     Status = DeploymentProcessItemStatus.Success
                 });
            }
            catch (Exception ex)
            {
                // The failure event carries the exception, and the bare throw rethrows it with its
                // original stack, so callers still see the error.
                OnExportCompleted(new DeploymentProcessManagerEventArgs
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
        /// Exports the data stream database objects.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="allDbObjects">All database objects.</param>
        /// <returns></returns>
        private IEnumerable<DatabaseObject> ExportDataStreamDatabaseObjects(DeploymentPackage package, DataStreamExportDefinition definition, EnumerableRowCollection<DataRow> allDbObjects)
        {
            // Resolves the definition service with a check and loads the stream by the id in the
            // export definition.
            var service = Service.Engine.GetServiceWithCheck<IDataStreamDefinitionService>();
            DataStream dataStream = service.GetDataStream(definition.DataStreamId);
            List<DatabaseObject> dbObjects = new List<DatabaseObject>();
            // Every data source of the stream is examined. A stream with no data sources
            // contributes no database objects.
            foreach (var dataSource in dataStream.DataSources)
            {
                // Objects found for every data source accumulate in the one shared list, so the
                // same object can appear more than once. Export later applies Distinct to the
                // list.
                ExportDataStreamDatabaseObjects(dataSource, allDbObjects, dbObjects);
            }
            return dbObjects;
        }

        /// <summary>
        /// Exports the data stream database objects.
        /// </summary>
        /// <param name="workflowElement">The workflow element.</param>
        /// <param name="dbObjects">The database objects.</param>
        private void ExportDataStreamDatabaseObjects(WorkflowElement workflowElement, EnumerableRowCollection<DataRow> allDbObjects, List<DatabaseObject> dbObjects)
        {
            // The runtime type is used rather than WorkflowElement, so attributes and properties
            // declared on the concrete data source class are found.
            Type type = workflowElement.GetType();
            GetWorkflowElementDbObjects(workflowElement, type, dbObjects, allDbObjects);

            // Only entity-model data sources also contribute stored procedures, views and user
            // models taken from their data model. Other elements contribute attribute-declared
            // objects only.
            if (workflowElement is DataStreams.EntityModelDataSource)
            {
                DataStreams.EntityModelDataSource entityBoundDataSource = (DataStreams.EntityModelDataSource)workflowElement;
                this.GetEntityBoundDbObjects(entityBoundDataSource, dbObjects, allDbObjects);
            }
        }

        /// <summary>
        /// Gets the workflow element db objects.
        /// </summary>
        /// <param name="workflowElement">The workflow element.</param>
        /// <param name="type">The type.</param>
        /// <param name="databaseObjects">The database objects.</param>
        /// <param name="allDbObjects">All database objects.</param>
        internal static void GetWorkflowElementDbObjects(WorkflowElement workflowElement, Type type, List<DatabaseObject> databaseObjects, EnumerableRowCollection<DataRow> allDbObjects)
        {
            // Reads every DeploymentActionsAttribute on the type, including those inherited from
            // base classes. Each attribute names one property that holds a database object name.
            DeploymentActionsAttribute[] deplAttributes = (DeploymentActionsAttribute[])type.GetCustomAttributes(typeof(DeploymentActionsAttribute), true);
            List<string> dbObjectNames = new List<string>();

            foreach (DeploymentActionsAttribute attribute in deplAttributes)
            {
                string dbObjectName = string.Empty;
                // Attributes that name no property are skipped, so a type with no usable
                // attributes contributes nothing.
                if ((attribute != null) && !string.IsNullOrEmpty(attribute.DatabaseObjectField))
                {
                    // The lookup is case-insensitive and walks base classes. A property that
                    // cannot be found adds no name.
                    PropertyInfo dbObjectProperty = FindProperty(type, attribute.DatabaseObjectField);
                    Type dbObjectPropertyType = null;
                    if (dbObjectProperty != null)
                    {
                        dbObjectPropertyType = dbObjectProperty.PropertyType;

                        // A property that holds a data source definition contributes its
                        // CommandText, and a string property contributes its value. Properties of
                        // any other type are ignored, and so are null or empty results.
                        if (typeof(DbDataSourceDefinition).IsAssignableFrom(dbObjectPropertyType))
                        {
                            DbDataSourceDefinition dbObject = (DbDataSourceDefinition)dbObjectProperty.GetValue(workflowElement, null);
                            if (dbObject != null)
                            {
                                dbObjectName = dbObject.CommandText;
                            }
                        }
                        else if (typeof(String) == dbObjectPropertyType)
                        {
                            dbObjectName = (string)dbObjectProperty.GetValue(workflowElement, null);
                        }

                        if (!string.IsNullOrEmpty(dbObjectName))
                        {
                            dbObjectNames.Add(dbObjectName);
                        }
                    }
                }
            }

            // Inner join on exact, case-sensitive name equality. A name absent from the catalog is
            // silently dropped. A name that matches several rows, for example the same name in two
            // schemas, yields one DatabaseObject per row.
            IEnumerable<DatabaseObject> dbObjects =
                from obj in allDbObjects
                join dbObject in dbObjectNames on
                    obj.Field<string>("Name") equals dbObject
                select new DatabaseObject
                {
                    Name = obj.Field<string>("Name"),
                    DatabaseObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), obj.Field<string>("DatabaseObjectTypes")),
                    Schema = obj.Field<string>("Schema"),
                    Urn = obj.Field<string>("Urn")
                };
            databaseObjects.AddRange(dbObjects);
        }

        /// <summary>
        /// Gets the entity bound database objects.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="databaseObjects">The database objects.</param>
        /// <param name="allDbObjects">All database objects.</param>
        private void GetEntityBoundDbObjects(DataStreams.EntityModelDataSource dataSource, List<DatabaseObject> databaseObjects, EnumerableRowCollection<DataRow> allDbObjects)
        {
            // A null data source adds nothing. The cast in the caller only produces a non-null
            // value here, so this guard matters only for other callers.
            if (dataSource != null)
            {
                // The workspace is used to build each data model's entity model so that its
                // container, namespace and queries can be read.
                IEntityModelWorkspace workspace = Service.Engine.GetService<IEntityModelWorkspace>();
                EntityDataModel dataModel = dataSource.DataModel;
                // Combines the model's stored procedures, matched by CommandText, with the
                // default-connection views found by walking model references. Distinct keeps one
                // copy of each name before the join. For example, procedure P plus views V and P
                // gives [P, V].
                List<string> dbObjectNames = dataModel.DataSources.OfType<DbDataSourceDefinition>()
                    .Where(ds => ds.CommandType == CommandType.StoredProcedure).Select(ds => ds.CommandText)
                    .Concat(GetAllExternalLocalDataModelsToExport(dataModel, workspace)).Distinct().ToList();

                // Called only for its side effect: it records user models and their tables in the
                // shared sets. It must run before Export reaches ExportUserDataModels.
                this.GetAllUserDataModelsToExport(dataModel, workspace);

                IEnumerable<DatabaseObject> dbObjects =
                    from obj in allDbObjects
                    join dbObject in dbObjectNames on
                        obj.Field<string>("Name") equals dbObject
                    select new DatabaseObject
                    {
                        Name = obj.Field<string>("Name"),
                        DatabaseObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), obj.Field<string>("DatabaseObjectTypes")),
                        Schema = obj.Field<string>("Schema"),
                        Urn = obj.Field<string>("Urn")
                    };
                databaseObjects.AddRange(dbObjects);
            }
        }

        /// <summary>
        /// Gets the database objects list.
        /// </summary>
        /// <returns></returns>
        internal static DataTable GetDatabaseObjectsList()
        {
            // The manager is disposed on return, but the DataTable it produced is an in-memory
            // object and stays usable by the caller.
            using (DatabaseObjectsManager manager = DbExtensions.CreateDataObjectManager(DbConnectionDefinition.GetDefaultConnection()))
            {
                return manager.GetDatabaseObjects();
            }
        }

        /// <summary>
        /// Finds the property.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="memberName">Name of the member.</param>
        /// <returns></returns>
        private static PropertyInfo FindProperty(Type type, string memberName)
        {
            // DeclaredOnly limits each pass to members declared on that one type. The base-type
            // walk below then visits each level exactly once, so the most derived declaration
            // wins.
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;

            // Walk up the inheritance hierarchy
            foreach (Type t in SelfAndBaseTypes(type))
            {
                // Type.FilterNameIgnoreCase compares names without regard to case, so an attribute
                // value of "commandtext" would still find a property named CommandText.
                MemberInfo[] members = t.FindMembers(
                    MemberTypes.Property, flags, Type.FilterNameIgnoreCase, memberName
                );

                if (members.Length > 0)
                {
                    // If one level declares several properties that differ only in case, the first
                    // one reflection returns is used.
                    return (PropertyInfo)members[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Selfs the and base types.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static IEnumerable<Type> SelfAndBaseTypes(Type type)
        {
            // Interfaces have no BaseType chain, so their inherited interfaces are gathered into a
            // list instead of walking base classes.
            if (type.IsInterface)
            {
                var types = new List<Type>();

                AddInterface(types, type);

                return types;
            }

            return SelfAndBaseClasses(type);
        }

        /// <summary>
        /// Selfs the and base classes.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static IEnumerable<Type> SelfAndBaseClasses(Type type)
        {
            // Yields the type itself, then each base class up to and including Object, where
            // BaseType becomes null and the loop ends.
            while (type != null)
            {
                yield return type;

                type = type.BaseType;
            }
        }

        /// <summary>
        /// Adds the interface.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <param name="type">The type.</param>
        private static void AddInterface(List<Type> types, Type type)
        {
            // The Contains check makes each interface appear once, even when several paths in the
            // hierarchy inherit it, and it also ends the recursion.
            if (!types.Contains(type))
            {
                types.Add(type);

                foreach (Type t in type.GetInterfaces())
                {
                    AddInterface(types, t);
                }
            }
        }

        /// <summary>
        /// Import DataStream and its content
        /// </summary>
        /// <param name="package">Deployment package object.</param>
        /// <param name="definition"><see cref="DataStreamImportDefinition"/> definition object.</param>
        internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            // Same event pattern as Export: started, then completed with Success, or completed
            // with Failure followed by a rethrow.
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
                // All selection, structure creation and data loading happen inside this call, so
                // any exception it lets escape is reported as a failed import.
                this.ImportDatabaseObjects(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs
                 {
                     ItemsProcessedCount = CountProcessedItems,
                     Definition = definition,
                     Status = DeploymentProcessItemStatus.Success
                 });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs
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
        /// Imports the database objects.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        private void ImportDatabaseObjects(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                {
                    // SelectImportItems writes only the package objects the caller selected, each
                    // marked with Structure, Data, IncrementalOnly and Overwrite attributes.
                    // Disposing the writer flushes that XML into the stream before it is re-read.
                    this.SelectImportItems(xmlWriter, package, definition);
                }

                stream.Flush();

                stream.Seek(0, SeekOrigin.Begin);

                try
                {
                    XPathDocument xmlDocument = null;

                    // The filtered XML is parsed through the project's reader helper into a
                    // read-only XPathDocument for iteration.
                    using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(stream))
                    {
                        xmlDocument = new XPathDocument(xmlReader);
                    }

                    // One object manager on the default connection is shared by every object
                    // imported in this pass.
                    using (DatabaseObjectsManager dbObjectManager = DbExtensions.CreateDataObjectManager(DbConnectionDefinition.GetDefaultConnection()))
                    {
                        // The root name here is a literal, so it has to match the root element
                        // SelectImportItems writes. The selection takes every child element,
                        // whatever its name.
                        XPathNodeIterator dbObjectsNodes = xmlDocument.CreateNavigator().Select(@"/DatabaseObjects/*");

                        while (dbObjectsNodes.MoveNext())
                        {
                            string dbObjectName = dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);
                            // This parse runs outside the per-item try block, so an unknown type
                            // name escapes without a per-item failure event.
                            DatabaseObjectType dbObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));

                            try
                            {
                                // Boolean.Parse throws FormatException when an attribute is
                                // missing or is not "True" or "False". The catch below then
                                // reports the item as failed and rethrows.
                                bool structure = Boolean.Parse(dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeStructure, string.Empty));
                                bool importData = Boolean.Parse(dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeData, string.Empty));
                                bool overwrite = Boolean.Parse(dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeOverwrite, string.Empty));

                                // Update structure of the database object
                                if ((dbObjectType != DatabaseObjectType.Table) || ((dbObjectType == DatabaseObjectType.Table) && structure))
                                {
                                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = dbObjectName,
                                        Definition = Definition,
                                        ItemType = dbObjectType.ToString()
                                    });

                                    // Runs the object's SQL scripts. For a table, this is how the
                                    // table is created from its scripted definition.
                                    ImportDbObjectStructure(dbObjectsNodes, dbObjectType, dbObjectManager);

                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = dbObjectName,
                                        Definition = Definition,
                                        ItemType = dbObjectType.ToString()
                                    });
                                }

                                // Update data for a table database object
                                if ((dbObjectType == DatabaseObjectType.Table) && importData)
                                {
                                    DbTableDataSourceDefinition ds = new DbTableDataSourceDefinition();
                                    ds.TableName = dbObjectName;

                                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = dbObjectName,
                                        Definition = definition,
                                        ItemType = "TableData"
                                    });

                                    // The overwrite flag decides whether existing rows are deleted
                                    // before the package rows are inserted.
                                    this.ImportTableData(ds, package, overwrite);

                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = dbObjectName,
                                        Definition = definition,
                                        ItemType = "TableData"
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // Reports the failure for this item and then rethrows, so one
                                // failing object stops the rest of the import. Objects already
                                // processed stay in the database.
                                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                                {
                                    ItemName = dbObjectName,
                                    Definition = definition,
                                    ItemType = dbObjectType.ToString(),
                                    Error = ex
                                });

                                throw;
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Imports the database object structure.
        /// </summary>
        /// <param name="dbObjectsNodes">The database objects nodes.</param>
        /// <param name="dbObjectType">The database object type.</param>
        /// <param name="manager">The manager.</param>
        internal static void ImportDbObjectStructure(XPathNodeIterator dbObjectsNodes, DatabaseObjectType dbObjectType, DatabaseObjectsManager manager)
        {
            // Collects the text of each SqlScript element under the object's SqlScripts element,
            // in document order. With no scripts, empty arrays are passed on.
            XPathNodeIterator scriptNodes = dbObjectsNodes.Current.Select(string.Format("./{0}/{1}/text()", Rs.XmlElementSqlScripts, Rs.XmlElementSqlScript));
            IList<string> dbScripts = new List<string>();

            while (scriptNodes.MoveNext())
            {
                dbScripts.Add(scriptNodes.Current.Value);
            }

            // Tables go through a table manager built for the table named on the object node,
            // while every other type goes through the shared object manager.
            if (dbObjectType == DatabaseObjectType.Table)
            {
                DbTableDataSourceDefinition ds = new DbTableDataSourceDefinition();
                ds.TableName = dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);
                using (DbTableManager tableManager = DbExtensions.CreateTableManager(ds))
                {
                    tableManager.CreateTable(dbScripts.ToArray());
                }
            }
            else
            {
                // Types with no case here, such as a type added to the enum later, fall through to
                // default and are skipped without error.
                switch (dbObjectType)
                {
                    default:
                        return;
                    case DatabaseObjectType.View:
                        manager.CreateViewFromScript(dbScripts.ToArray());
                        break;
                    case DatabaseObjectType.StoredProcedure:
                        manager.CreateStoredProcedureFromScript(dbScripts.ToArray());
                        break;
                    case DatabaseObjectType.UserDefinedFunction:
                        manager.CreateUserDefinedFunctionFromScript(dbScripts.ToArray());
                        break;
                    case DatabaseObjectType.UserDefinedTableType:
                        manager.CreateXmlSchemaCollectionFromScript(dbScripts.ToArray());
                        break;
                    case DatabaseObjectType.Trigger:
                        manager.CreateTriggerFromScript(dbScripts.ToArray());
                        break;
                    case DatabaseObjectType.Index:
                        manager.CreateIndexFromScript(dbScripts.ToArray());
                        break;
                }
            }
        }

        /// <summary>
        /// Imports the table data.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="package">The package.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        private void ImportTableData(DbTableDataSourceDefinition ds, DeploymentPackage package, bool overwrite)
        {
            // The data file is looked up in the FieldsData folder under the table's name, the same
            // folder and name pattern ExportUserDataModelContent uses. When the package has no
            // such file, the method does nothing.
            string path = @"FieldsData\" + ds.TableName + ".xml";
            if (package.FileExists(path))
            {
                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(path)))
                {
                    DataTable dataTable = new DataTable(ds.TableName);

                    // The file is written with its schema on export, so ReadXml can rebuild the
                    // columns and their .NET types. Those types drive the DbType mapping below.
                    dataTable.ReadXml(xmlReader);

                    // A separate data provider on the configured database is used here, not the
                    // object manager, because the inserts need a command and a data adapter.
                    DataProvider service = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
                    DbCommand command = service.CreateCommandByCommandType(CommandType.Text, string.Empty);
                    // IDENT_CURRENT takes the table name as a string literal, so the bracketed
                    // name has its single quotes doubled. ISNULL maps the NULL returned for a
                    // table without an identity column to -1.
                    command.CommandText = string.Format("SELECT ISNULL(IDENT_CURRENT ('{0}'), -1)", QuoteIdentifier(ds.TableName).Replace("'", "''"));

                    int seed = Convert.ToInt32(service.ExecuteScalar(command));
                    command.Parameters.Clear();

                    // Identity insert is turned on only for tables with an identity column, so
                    // that explicit key values from the package can be inserted. For example, a
                    // seed of 42 means identity is present and the statement runs.
                    if (seed != -1)
                    {
                        command.CommandText = string.Format("SET IDENTITY_INSERT {0} ON", QuoteIdentifier(ds.TableName));
                        service.ExecuteNonQuery(command);
                    }

                    // Overwrite empties the table first, so afterwards the table holds only the
                    // package rows.
                    if (overwrite)
                    {
                        command.CommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(ds.TableName));
                        service.ExecuteNonQuery(command);
                    }

                    DbDataAdapter dataAdapter = service.GetDataAdapter();

                    // The same command object is reused as the adapter's insert command. Its text
                    // is replaced below before Update runs.
                    dataAdapter.InsertCommand = command;

                    Dictionary<string, DbType> columns = new Dictionary<string, DbType>();

                    foreach (DataColumn column in dataTable.Columns)
                    {
                        // Maps each column's .NET type to a DbType for its parameter. Column names
                        // are the dictionary keys, so a repeated key would throw.
                        columns.Add(column.ColumnName, DbTypeConvertor.ToDbType(column.DataType));
                    }

                    // One command both removes any existing row with the same fldId and inserts
                    // the new one, so reloading into a non-empty table replaces matching rows
                    // instead of adding duplicates. The data must therefore contain a fldId
                    // column, since @fldId is bound only from the table's columns. Example for
                    // columns fldId and Name: "DELETE FROM [T] WHERE [fldId] = @fldId; INSERT INTO
                    // [T] ([fldId],[Name]) VALUES (@fldId,@p1)". Columns other than fldId are bound as
                    // @p0, @p1, and so on.
                    string[] parameterNames = columns.Keys.Select((key, i) => key == "fldId" ? "fldId" : "p" + i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    dataAdapter.InsertCommand.CommandText =
                        string.Format("DELETE FROM {0}", QuoteIdentifier(ds.TableName))
                        + string.Format(" WHERE [{0}] = @{0};\n ", "fldId")
                        + string.Format("INSERT INTO {0} ({1})", QuoteIdentifier(ds.TableName), string.Join(",", columns.Keys.Select(QuoteIdentifier).ToArray()))
                        + string.Format(" VALUES (@{0})", string.Join(",@", parameterNames));

                    // Both this loop and the name array above enumerate the same unchanged
                    // dictionary, so the index keeps each parameter name aligned with its column.
                    int parameterIndex = 0;
                    foreach (KeyValuePair<string, DbType> column in columns)
                    {
                        // Size -1 and a DBNull default are set here. SourceColumn tells the
                        // adapter which DataTable column supplies each row's value.
                        IDataParameter parameter = service.CreateInParameter(parameterNames[parameterIndex++], column.Value, -1, DBNull.Value);
                        parameter.SourceColumn = column.Key;
                        dataAdapter.InsertCommand.Parameters.Add(parameter);
                    }

                    // The adapter runs InsertCommand for each row in the Added state, binding each
                    // parameter from its source column.
                    dataAdapter.Update(dataTable);

                    // Removes the insert parameters, so the reused command can run the
                    // IDENTITY_INSERT OFF statement without unrelated parameters.
                    command.Parameters.Clear();

                    // Turns identity insert off again only when it was turned on above.
                    if (seed != -1)
                    {
                        command.CommandText = string.Format("SET IDENTITY_INSERT {0} OFF", QuoteIdentifier(ds.TableName));
                        service.ExecuteNonQuery(command);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a name in brackets as a SQL identifier.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string QuoteIdentifier(string name)
        {
            // Doubles any closing bracket inside the name and wraps it in brackets. A null name
            // gives "[]", and "a]b" gives "[a]]b]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Creates a list of deployment package objects for import.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="importType">Type of the import.</param>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            // Writes up to three sections, database objects, user data models and external data
            // models. Each is written only when its package file exists.
            this.CreateDatabaseObjectsItemsList(writer, package, importType);
            this.CreateUserDataModelsItemsList(writer, package, importType);
            this.CreateExternalDataModelsItemsList(writer, package, importType);
        }

        /// <summary>
        /// Creates the database objects items list.
        /// </summary>
        /// <param name="package">The package.</param>
        private void CreateDatabaseObjectsItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            if (package.FileExists(Rs.FileNameDatabaseObjects))
            {
                // Each section is named after its package element so the selection step can find
                // it.
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementDatabaseObjects);

                XPathNavigator packageData = null;
                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDatabaseObjects)))
                {
                    packageData = new XPathDocument(xmlReader).CreateNavigator();
                }

                XPathNodeIterator packageDBObjectsIterator = packageData.Select($@"/{Rs.XmlElementDatabaseObjects}/{Rs.XmlElementDatabaseObject}");
                while (packageDBObjectsIterator.MoveNext())
                {
                    string databaseObjectTypeAsString = packageDBObjectsIterator.Current.GetAttribute(Rs.XmlAttributeType, string.Empty);
                    string databaseObjectName = packageDBObjectsIterator.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);

                    // The parse only decides whether table-only children are added. An unknown
                    // type name throws ArgumentException.
                    DatabaseObjectType databaseObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), databaseObjectTypeAsString);

                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeType, databaseObjectTypeAsString);
                    // The object name serves as both id and display name, and selection later
                    // looks objects up by that name.
                    writer.WriteAttributeString(Rs.XmlAttributeId, databaseObjectName);
                    writer.WriteAttributeString(Rs.XmlAttributeName, databaseObjectName);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                    // In this tree Remove false means the option starts selected.
                    // SelectDatabaseObjectsItems inverts Remove when it writes the import flags.
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                    // Every object gets a Structure option. Because it has no Type attribute,
                    // GetAttributes keys it by its name.
                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeStructure);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                    writer.WriteEndElement();

                    // Data options are offered only for tables that have a data file in the
                    // package.
                    if (databaseObjectType == DatabaseObjectType.Table)
                    {
                        string path = string.Format(@"FieldsData\{0}.xml", databaseObjectName);
                        if (package.FileExists(path))
                        {
                            writer.WriteStartElement(Rs.XmlElementObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeData);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                            writer.WriteStartElement(Rs.XmlElementObject);
                            // IncrementalOnly and Overwrite are children of the Data option, so
                            // GetAttributes reaches them only by recursing from Data.
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeIncrementalOnly);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                            writer.WriteEndElement();

                            writer.WriteStartElement(Rs.XmlElementObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeOverwrite);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            // Overwrite starts deselected (Remove true), so by default imported
                            // rows replace matching rows rather than emptying the table.
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.TrueString);
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Creates the user database models item list.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="importType">Type of the import.</param>
        private void CreateUserDataModelsItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            // User models are listed only when the user models file was exported into the package.
            if (package.FileExists(Rs.FileNameUserDataModels))
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementUserDataModels);

                XPathNavigator packageData = null;
                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameUserDataModels)))
                {
                    packageData = new XPathDocument(xmlReader).CreateNavigator();
                }

                XmlNamespaceManager nsManager = new XmlNamespaceManager(packageData.NameTable);
                // The "metadata" prefix is bound so the XPath expressions below can address the
                // serializer's namespaced model elements.
                nsManager.AddNamespace("metadata", "http://pmnsoft.com/sequence/2008/03/metadata");

                XPathNodeIterator packageModelsIterator = packageData.Select($@"/{Rs.XmlElementUserDataModels}/metadata:{Rs.XmlElementEntityModelWorkspaceDataModel}", nsManager);
                while (packageModelsIterator.MoveNext())
                {
                    // Every model item uses the same fixed type string, and the model's namespace
                    // text serves as both its id and name.
                    string entityModelID = "EntityDataModel";
                    string namespaceID = packageModelsIterator.Current.SelectSingleNode("./metadata:" + Rs.XmlElementEntityModelNamespace, nsManager).Value;
                    string entityFragment = packageModelsIterator.Current.SelectSingleNode("./metadata:EntityModelFragment", nsManager).Value;

                    using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(entityFragment.Trim())))
                    {
#pragma warning disable CA1806 // Do not ignore method results - XDocument.Load
                        // Loading the fragment and discarding the result only checks that it
                        // parses. A malformed fragment throws XmlException and stops the listing.
                        XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);
#pragma warning restore CA1806
                    }

                    // Table names come from the model's LINQ data source definitions. They are
                    // used only to decide whether a Data option is offered.
                    XPathNodeIterator tables = packageModelsIterator.Current.Select("./metadata:DataSources/metadata:LinqDataSourceDefinition/metadata:TableName", nsManager);

                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeType, entityModelID);
                    writer.WriteAttributeString(Rs.XmlAttributeId, namespaceID);
                    writer.WriteAttributeString(Rs.XmlAttributeName, namespaceID);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeStructure);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                    writer.WriteEndElement();

                    // At most one Data option is added per model. The loop stops at the first
                    // table that has a data file in the package.
                    while (tables.MoveNext())
                    {
                        string tableName = tables.Current.Value;
                        string path = string.Format(@"FieldsData\{0}.xml", tableName);
                        if (package.FileExists(path))
                        {
                            writer.WriteStartElement(Rs.XmlElementObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeData);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                            writer.WriteStartElement(Rs.XmlElementObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeIncrementalOnly);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                            writer.WriteEndElement();

                            writer.WriteStartElement(Rs.XmlElementObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeOverwrite);
                            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                            writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.TrueString);
                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            break;
                        }
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Creates the external data models item list.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="importType">Type of the import.</param>
        private void CreateExternalDataModelsItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            // External models are listed without Structure or Data children, so only the model
            // itself can be selected.
            if (package.FileExists(Rs.FileNameExternalDataModels))
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementExternalDataModels);

                XPathNavigator packageData = null;
                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalDataModels)))
                {
                    packageData = new XPathDocument(xmlReader).CreateNavigator();
                }

                XmlNamespaceManager nsManager = new XmlNamespaceManager(packageData.NameTable);
                nsManager.AddNamespace("metadata", "http://pmnsoft.com/sequence/2008/03/metadata");

                XPathNodeIterator packageModelsIterator = packageData.Select($@"/{Rs.XmlElementExternalDataModels}/metadata:{Rs.XmlElementEntityModelWorkspaceDataModel}", nsManager);
                while (packageModelsIterator.MoveNext())
                {
                    string entityModelID = "EntityDataModel";
                    string namespaceID = packageModelsIterator.Current.SelectSingleNode("./metadata:" + Rs.XmlElementEntityModelNamespace, nsManager).Value;
                    string entityFragment = packageModelsIterator.Current.SelectSingleNode("./metadata:EntityModelFragment", nsManager).Value;

                    using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(entityFragment.Trim())))
                    {
#pragma warning disable CA1806 // Do not ignore method results - XDocument.Load
                        // As with user models, this load only confirms the fragment parses and
                        // throws on malformed XML.
                        XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);
#pragma warning restore CA1806
                    }

                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeType, entityModelID);
                    writer.WriteAttributeString(Rs.XmlAttributeId, namespaceID);
                    writer.WriteAttributeString(Rs.XmlAttributeName, namespaceID);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Wraps the selected database objects in a single root element, which
        /// ImportDatabaseObjects then reads back.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            writer.WriteStartElement(Rs.XmlElementDatabaseObjects);

            this.SelectDatabaseObjectsItems(writer, package, definition);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Selects the database objects to import.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        private void SelectDatabaseObjectsItems(XmlWriter writer,
            DeploymentPackage package, DataStreamImportDefinition definition)
        {
            // load database objects package xml
            XmlDocument packageDatabaseObjects = null;

            // The database objects file is required for import. Without it a deployment exception
            // is raised through the utility.
            if (package.FileExists(Rs.FileNameDatabaseObjects))
            {
                packageDatabaseObjects = new XmlDocument();

                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDatabaseObjects)))
                {
                    packageDatabaseObjects.Load(xmlReader);
                }
            }
            else
            {
                DeploymentThrowUtil.DeploymentException(string.Format(@"The file {0} is not found", Rs.FileNameDatabaseObjects));
            }

            // With no selection XML from the caller, nothing is written, and the root element
            // stays empty.
            if (!string.IsNullOrEmpty(definition.ObjectsXml) && (packageDatabaseObjects != null))
            {
                XPathNavigator packageData = packageDatabaseObjects.CreateNavigator();
                XPathDocument selectedData = null;

                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                {
                    selectedData = new XPathDocument(xmlReader);
                }

                // Iterates the caller's selected items in the database objects section. Each item
                // is matched to the package object of the same name.
                XPathNodeIterator selectedInObj = GetItemsToImport(selectedData, Rs.XmlElementDatabaseObjects);

                while (selectedInObj.MoveNext())
                {
                    // Finds the package object whose name attribute equals the selected item's
                    // name. A selected name with no match in the package is skipped.
                    XPathNavigator packageInObj = packageData.SelectSingleNode($@"/{Rs.XmlElementDatabaseObjects}/*[@{Rs.XmlAttributeName} = '{selectedInObj.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)}']");

                    if (packageInObj != null)
                    {
                        // Navigators over an XmlDocument are editable, so the flags can be
                        // attached as attributes directly to the package node before it is copied.
                        if (packageInObj.CanEdit)
                        {
                            XPathNodeIterator importNodeChildren = selectedInObj.Current.SelectChildren(XPathNodeType.Element);

                            Dictionary<string, bool> dbObjectsAttributes = new Dictionary<string, bool>();
                            // Fills a map from option name, with spaces removed, to its Remove
                            // value. For example, a Structure child with Remove "False" gives
                            // Structure → false.
                            this.GetAttributes(importNodeChildren, dbObjectsAttributes);
                            bool val = false;
                            // Spaces are stripped because GetAttributes strips them from option
                            // names, and an XML attribute name cannot contain spaces.
                            string incrementalOnlyValue = Rs.XmlAttributeIncrementalOnly.Replace(" ", string.Empty);
                            // Each flag is the inverse of its option's Remove value. When the
                            // option is absent, defaults apply: Structure true, Data false,
                            // IncrementalOnly true, Overwrite false. For example, Remove false on
                            // Structure writes Structure="True".
                            packageInObj.CreateAttribute(string.Empty, Rs.XmlAttributeStructure, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeStructure, out val) ? ((!val).ToString()) : bool.TrueString);
                            packageInObj.CreateAttribute(string.Empty, Rs.XmlAttributeData, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeData, out val) ? ((!val).ToString()) : bool.FalseString);
                            packageInObj.CreateAttribute(string.Empty, incrementalOnlyValue, string.Empty, dbObjectsAttributes.TryGetValue(incrementalOnlyValue, out val) ? ((!val).ToString()) : bool.TrueString);
                            packageInObj.CreateAttribute(string.Empty, Rs.XmlAttributeOverwrite, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeOverwrite, out val) ? ((!val).ToString()) : bool.FalseString);
                        }

                        // Copies the annotated object node, including its SQL scripts, into the
                        // filtered output.
                        packageInObj.WriteSubtree(writer);
                    }
                }
            }
        }

        private void GetAttributes(XPathNodeIterator importNodeChildren, Dictionary<string, bool> dbObjectsAttributes)
        {
            while (importNodeChildren.MoveNext())
            {
                // The Type attribute is preferred as the key. Option nodes without it fall back to
                // their name with spaces removed.
                string actionType = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeType, string.Empty);

                if (actionType == string.Empty)
                {
                    actionType = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeName, string.Empty).Replace(" ", string.Empty);
                }

                string actionRemove = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeRemove, string.Empty);
                // Dictionary.Add throws if two options produce the same key. Boolean.Parse throws
                // if Remove is missing or is not a boolean string.
                dbObjectsAttributes.Add(actionType, Boolean.Parse(actionRemove));

                // Only the Data option's children are descended into, which is where
                // IncrementalOnly and Overwrite sit.
                if (actionType == Rs.XmlAttributeData)
                {
                    XPathNodeIterator childNode = importNodeChildren.Current.SelectChildren(XPathNodeType.Element);
                    this.GetAttributes(childNode, dbObjectsAttributes);
                }
            }
        }

        /// <summary>
        /// Loads the user data models.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="workspace">The workspace.</param>
        /// <param name="tableNameToDataModelMappings">The table name to data model mappings.</param>
        private void LoadUserDataModels(IEntityDataModelService service, IEntityModelWorkspace workspace, Dictionary<string, EntityNamespace> tableNameToDataModelMappings)
        {
            // Builds a map from the CommandText of each non-reference query's database data source
            // to the user namespace that owns it. A later model with the same table name replaces
            // an earlier mapping.
            foreach (EntityNamespace dataModelNamespace in service.GetUserNamespaces())
            {
                IEnumerable<EntityQuery> queries = service.GetDataModel(dataModelNamespace).EntityModelFactory.GetModel(workspace).DefaultContainer.Queries.Where(q => !q.IsReference);
                foreach (EntityQuery query in queries)
                {
                    if (query.DataSource.UnderlinedDataSource is DbDataSourceDefinition)
                    {
                        string tableName = ((DbDataSourceDefinition)query.DataSource.UnderlinedDataSource).CommandText;
                        tableNameToDataModelMappings[tableName] = dataModelNamespace;
                    }
                }
            }
        }

        /// <summary>
        /// Gets all user data models to export.
        /// </summary>
        /// <param name="ns">The ns.</param>
        /// <param name="workspace">The workspace.</param>
        /// <param name="service">The service.</param>
        private void GetAllUserDataModelsToExport(EntityNamespace ns, IEntityModelWorkspace workspace, IEntityDataModelService service)
        {
            // Resolves the namespace to its data model and delegates to the model-based overload,
            // which has the same side effects on the shared sets.
            EntityDataModel dataModel = service.GetDataModel(ns);
            this.GetAllUserDataModelsToExport(dataModel, workspace);
        }

        /// <summary>
        /// Get all DataModel objects with both predefined and custom connection which uses a EntityQuery reference.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="workspace">The workspace.</param>
        /// <returns></returns>
        private IEnumerable<string> GetAllExternalLocalDataModelsToExport(EntityDataModel dataModel, IEntityModelWorkspace workspace)
        {
            List<String> dbObjects = new List<String>();
            // Builds the entity model through the workspace to reach its default container,
            // namespace and queries.
            EntityModel model = dataModel.EntityModelFactory.GetModel(workspace);
            EntityContainer container = model.DefaultContainer;

            // Each namespace is processed once. A repeat visit returns an empty list, which also
            // prevents endless recursion when models reference each other in a cycle.
            if (!this.externalDataModelsToExport.ContainsKey(container.Namespace))
            {
                this.externalDataModelsToExport.Add(container.Namespace, null);
                // Keeps only view definitions that use the default connection, either by flag or
                // by naming the default connection. Views on other connections are not scripted.
                IEnumerable<LinqDataSourceDefinition> linqDataSources = dataModel.DataSources.OfType<LinqDataSourceDefinition>()
                    .Where(ds => ds.TableType == LinqDataSourceDefinitionType.View && (ds.UseDefaultConnection || ds.ConnectionName == DbConnectionDefinition.DefaultConnectionName));
                foreach (LinqDataSourceDefinition linqDataSource in linqDataSources)
                {
                    dbObjects.Add(linqDataSource.TableName);
                    // View names also go into the shared table set, so the scripting service
                    // receives them.
                    if (!dataModelTables.ContainsKey(linqDataSource.TableName))
                    {
                        dataModelTables.Add(linqDataSource.TableName, null);
                    }
                }

                // Follows every reference query into the model that owns its data source and adds
                // that model's views. For example, A referencing B yields A's views plus B's.
                IEnumerable<EntityQuery> queries = model.DefaultContainer.Queries.Where(q => q.IsReference);
                foreach (EntityQuery query in queries)
                {
                    this.OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                    {
                        ItemName = (string)query.Name,
                        ItemType = "EntityQuery reference",
                        CustomMessage = string.Format("Preparing reference to {0} EntityQuery for export.", query.Name)
                    });
                    EntityContainer referenceContainer = query.DataSource.Container;
                    dbObjects.AddRange(this.GetAllExternalLocalDataModelsToExport(referenceContainer.Model.DataModel, workspace));
                }
            }

            // Distinct removes names reached through more than one path. Every name returned is
            // also in dataModelTables.
            return dbObjects.Distinct();
        }

        /// <summary>
        /// Gets all user data models to export.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="workspace">The workspace.</param>
        private void GetAllUserDataModelsToExport(EntityDataModel dataModel, IEntityModelWorkspace workspace)
        {
            EntityModel model = dataModel.EntityModelFactory.GetModel(workspace);
            EntityContainer container = model.DefaultContainer;

            // A non-user namespace is never added to the set. Its references are still walked, but
            // only referenced user models are recursed into.
            if (!this.userDataModelsToExport.ContainsKey(container.Namespace))
            {
                if (container.Namespace.Scheme == "user")
                {
                    this.userDataModelsToExport.Add(container.Namespace, null);
                    // For user models, only table data sources are recorded, and they go only into
                    // the shared table set.
                    IEnumerable<LinqDataSourceDefinition> linqDataSources = dataModel.DataSources.OfType<LinqDataSourceDefinition>()
                        .Where(ds => ds.TableType == LinqDataSourceDefinitionType.Table);
                    foreach (LinqDataSourceDefinition linqDataSource in linqDataSources)
                    {
                        if (!dataModelTables.ContainsKey(linqDataSource.TableName))
                        {
                            dataModelTables.Add(linqDataSource.TableName, null);
                        }
                    }
                }

                IEnumerable<EntityQuery> queries = model.DefaultContainer.Queries.Where(q => q.IsReference);
                foreach (EntityQuery query in queries)
                {
                    this.OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                    {
                        ItemName = (string)query.Name,
                        ItemType = "EntityQuery reference",
                        CustomMessage = string.Format("Preparing reference to {0} EntityQuery for export.", query.Name)
                    });
                    EntityContainer referenceContainer = query.DataSource.Container;
                    // Only user-scheme references are followed. Reaching an already visited user
                    // model stops at the ContainsKey check.
                    if (referenceContainer.Namespace.Scheme == "user")
                    {
                        this.GetAllUserDataModelsToExport(referenceContainer.Model.DataModel, workspace);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the user data models.
        /// </summary>
        /// <param name="package">The package.</param>
        private void ExportUserDataModels(DeploymentPackage package)
        {
            IEntityDataModelService entityModelService = this.Service.Engine.GetService<IEntityDataModelService>();
            IEntityModelWorkspace workspace = this.Service.Engine.GetService<IEntityModelWorkspace>();
            Sequence.Data.EntityModelWorkspaceService.DataModelSerializer dataModelSerializer = new Sequence.Data.EntityModelWorkspaceService.DataModelSerializer();
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                {
                    xmlWriter.WriteStartElement(Rs.XmlElementUserDataModels);
                    // Every user model collected during export is serialized into one document
                    // under a common root. A model that is not an EntityModelWorkspaceDataModel
                    // makes the cast throw InvalidCastException.
                    foreach (EntityNamespace entityNamespace in userDataModelsToExport.Keys)
                    {
                        EntityDataModel dataModel = entityModelService.GetDataModel(entityNamespace);
                        dataModelSerializer.Serialize(xmlWriter, (EntityModelWorkspaceDataModel)dataModel);

                        // Table contents are exported right after each model definition, each to
                        // its own data file in the package.
                        this.ExportUserDataModelContent(package, dataModel, workspace);
                    }

                    xmlWriter.WriteEndElement();
                }

                stream.Flush();
                // The writer's using block has already flushed the XML into the stream, and
                // rewinding lets AddFile read it from the start.
                stream.Seek(0, SeekOrigin.Begin);

                package.AddFile(Rs.FileNameUserDataModels, stream);
            }
        }

        /// <summary>
        /// Exports the external data models.
        /// </summary>
        /// <param name="package">The package.</param>
        private void ExportExternalDataModels(DeploymentPackage package)
        {
            IEntityDataModelService entityModelService = this.Service.Engine.GetService<IEntityDataModelService>();
            IEntityModelWorkspace workspace = this.Service.Engine.GetService<IEntityModelWorkspace>();
            Sequence.Data.EntityModelWorkspaceService.DataModelSerializer dataModelSerializer = new Sequence.Data.EntityModelWorkspaceService.DataModelSerializer();
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                {
                    xmlWriter.WriteStartElement(Rs.XmlElementExternalDataModels);
                    // Only namespaces whose scheme starts with "ext" are serialized. Models
                    // visited only for their default-connection views contribute the views, which
                    // were scripted, but not their definitions.
                    foreach (EntityNamespace entityNamespace in externalDataModelsToExport.Keys.Where(key => key.Scheme.StartsWith("ext")))
                    {
                        EntityDataModel dataModel = entityModelService.GetDataModel(entityNamespace);
                        dataModelSerializer.Serialize(xmlWriter, (EntityModelWorkspaceDataModel)dataModel);
                    }

                    xmlWriter.WriteEndElement();
                }

                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                package.AddFile(Rs.FileNameExternalDataModels, stream);
            }
        }

        /// <summary>
        /// Exports the user data model content.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="dataModel">The data model.</param>
        /// <param name="workspace">The workspace.</param>
        private void ExportUserDataModelContent(DeploymentPackage package, EntityDataModel dataModel, IEntityModelWorkspace workspace)
        {
            // Takes the underlying source of each container data source and keeps only database
            // table definitions. Other kinds of data sources export no rows.
            IEnumerable<DbTableDataSourceDefinition> dataSources =
                dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.DataSources.Select(ds => ds.UnderlinedDataSource)
                    .OfType<DbTableDataSourceDefinition>();

            foreach (DbTableDataSourceDefinition dataSource in dataSources)
            {
                // The as cast yields null when the factory returns an executor without
                // table-loading support, and such sources are skipped.
                IDbTableDataSourceExecutor executor = DbDataSourceExecutorFactory.CreateDataSourceExecutor(dataSource) as IDbTableDataSourceExecutor;
                DataTable dataTable = new DataTable(((DbDataSourceDefinition)dataSource).CommandText);
                if (executor != null)
                {
                    // An empty parameter dictionary is passed, and the executor fills the table it
                    // is given with the loaded rows.
                    executor.LoadDataTable(dataTable, new Dictionary<string, object>());

                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The schema is written with the rows so that ImportTableData can rebuild
                        // column types and map them to DbTypes.
                        dataTable.WriteXml(stream, XmlWriteMode.WriteSchema);

                        stream.Flush();
                        // Rewinds the stream so the package copies the whole XML, stored under
                        // FieldsData by the table's CommandText, which is the name import looks
                        // up.
                        stream.Position = 0;

                        package.AddFile(((DbDataSourceDefinition)dataSource).CommandText + ".xml", "FieldsData", stream);
                    }
                }
            }
        }
    }
}
