/*
 * Moves the database objects a workflow depends on into and out of a deployment package. Export
 * gathers three sets of objects and scripts each one into its own package XML file as delete and
 * create SQL. The first set is objects named by properties of workflow elements, found by walking
 * the element tree. The second is objects registered as external for the workflow, read through a
 * predefined data source. The third is tables or views behind list fields on forms, whose table
 * rows are also saved under a FieldsData folder. Import merges the three files into one selection
 * document, adds flags from the user's choices, then creates the objects and loads table data.
 * Init has to have run before Export, because the external objects query uses the data source it
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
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
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Deployment.Utility;

namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// Deployment manager for database objects: it plugs into the base import, export and item-list
    /// steps and reports every object through the base class item events.
    /// </summary>
    [Obsolete]
    internal sealed class DatabaseObjectsDeploymentManager : DeploymentManager
    {
        #region Nested Classes

        /// <summary>
        /// One object to script on export: its name, schema and kind, built either from a database
        /// catalog row or from a list field's table data source.
        /// </summary>
        private sealed class DatabaseObject
        {
            internal DatabaseObjectType ObjectType
            {
                get;
                set;
            }

            internal String ObjectName
            {
                get;
                set;
            }

            internal String ObjectSchemaName { 
                get;
                set;
            }
        }

        /// <summary>
        /// These names are matched by Enum.Parse against the catalog's DatabaseObjectTypes column
        /// and the package's type attribute, so any other text throws ArgumentException. Trigger
        /// and Index have no branch in ImportDbObjectStructure or ScriptObjects; such an object
        /// gets an element without scripts on export and nothing created on import.
        /// </summary>
        internal enum DatabaseObjectType
        {
            Table,
            View,
            StoredProcedure,
            UserDefinedFunction,
            Trigger,
            Index
        }
        #endregion

        #region Fields
        /// <summary>
        /// Predefined data source that lists the external objects registered per workflow; Init
        /// loads it and GetExternalObjects queries it.
        /// </summary>
        private DbPredefinedDataSourceDefinition extraObjectsDataSource;
        #endregion

        #region Constructors
        internal DatabaseObjectsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Wraps ImportDatabaseObjects in started and completed events, each carrying the current
        /// CountProcessedItems. On any exception a Failure completion event carrying the error is
        /// raised and the exception is rethrown, so callers still see it.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                // Importing Database Objects.
                ImportDatabaseObjects(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs()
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
        /// Builds the selection document in memory with SelectImportItems, parses it back, and
        /// walks each child of its DatabaseObjects root. Each child carries the name, type,
        /// structure, data and overwrite attributes, and these decide whether the object's scripts
        /// run, whether table rows load, or both.
        /// </summary>
        private void ImportDatabaseObjects(DeploymentPackage package, ImportDefinitions definition)
        {
            List<string> processedFields = new List<string>();

            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the writer at the end of this block flushes its buffered XML into ms;
                // the stream is only rewound and read after that.
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    // Select items to import
                    SelectImportItems(writer, package, definition);
                }
                ms.Flush();
                // Rewound so the reader starts at the root element the writer produced.
                ms.Seek(0, SeekOrigin.Begin);

                // An XmlException anywhere in this block ends the import by returning, without an
                // item or failure event, so Import then reports Success.
                try
                {
                    XPathDocument xpathDoc = null;
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(ms))
                    {
                        xpathDoc = new XPathDocument(reader);
                    }

                    // One manager on the default connection is shared by views, procedures and
                    // functions; tables are built through their own DbTableManager instead.
                    using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
                    {
                        // Each child here is a package element copied by
                        // SelectDatabaseObjectsItems with its flag attributes added.
                        XPathNodeIterator dboIterator = xpathDoc.CreateNavigator().Select("/DatabaseObjects/*");

                        while (dboIterator.MoveNext())
                        {
                            // Name and type are read before the try block, so a type that
                            // Enum.Parse rejects throws without an item failure event.
                            string objName = dboIterator.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);
                            // Import Database Object sturcture
                            DatabaseObjectType dbObjectType = (DatabaseObjectType)
                                Enum.Parse(typeof(DatabaseObjectType), dboIterator.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));

                            try
                            {
                                // A missing attribute comes back as an empty string, which
                                // bool.Parse rejects with FormatException; that is then reported
                                // as an item failure and rethrown.
                                bool structure = bool.Parse(dboIterator.Current.GetAttribute(Rs.XmlAttributeStructure, string.Empty));
                                bool data = bool.Parse(dboIterator.Current.GetAttribute(Rs.XmlAttributeData, string.Empty));
                                bool overwrite = bool.Parse(dboIterator.Current.GetAttribute(Rs.XmlAttributeOverwrite, string.Empty));

                                // Non-table objects are always created, whatever their structure
                                // flag; tables are created only when structure is True. For
                                // example, a View with structure False is still created, while a
                                // Table with structure False and data True only gets its rows
                                // loaded.
                                if (dbObjectType != DatabaseObjectType.Table || dbObjectType == DatabaseObjectType.Table && structure)
                                {
                                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = objName,
                                        Definition = Definition,
                                        ItemType = dbObjectType.ToString()
                                    });
                                    ImportDbObjectStructure(dboIterator, dbObjectType, manager);
                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = objName,
                                        Definition = Definition,
                                        ItemType = dbObjectType.ToString()
                                    });
                                }

                                // Import Table Data
                                if (dbObjectType == DatabaseObjectType.Table && data)
                                {
                                    // Only the table name is set; ImportTableData looks for
                                    // FieldsData\ plus this name plus .xml and does nothing when
                                    // that file is absent.
                                    DbTableDataSourceDefinition datasource = new DbTableDataSourceDefinition();
                                    datasource.TableName = objName;
                                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = objName,
                                        Definition = definition,
                                        ItemType = "TableData"
                                    });
                                    // With overwrite True all existing rows are deleted before the
                                    // package rows are inserted.
                                    ImportTableData(datasource, package, overwrite);
                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = objName,
                                        Definition = definition,
                                        ItemType = "TableData"
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failure event is raised for whichever stage failed, and the
                                // rethrow stops the remaining objects; Import then raises its own
                                // Failure completion.
                                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                                {
                                    ItemName = objName,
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
        /// Collects the text of every child of the element's CreateScript group in document order
        /// and passes the array to the creation call for the object's type. Tables are handled
        /// through a DbTableManager: first the table, then triggers, then indexes. The DeleteScript
        /// group written on export is not read on this path.
        /// </summary>
        internal static void ImportDbObjectStructure(XPathNodeIterator dbObjectsNodes, DatabaseObjectType dbObjectType, DatabaseObjectsManager manager)
        {
            XPathNodeIterator scriptsNodes = dbObjectsNodes.Current.Select("./CreateScript/*");
            IList<string> scripts = new List<string>();

            while (scriptsNodes.MoveNext())
            {
                scripts.Add(scriptsNodes.Current.Value);
            }

            if (dbObjectType == DatabaseObjectType.Table)
            {
                DbTableDataSourceDefinition datasource = new DbTableDataSourceDefinition();
                // Only the name attribute is applied; the element's schema attribute is not passed
                // to the table manager.
                datasource.TableName = dbObjectsNodes.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);

                using (DbTableManager tableManager = datasource.CreateTableManager())
                {
                    // The table has to exist before its triggers and indexes are created, since
                    // those scripts refer to it.
                    tableManager.CreateTable(scripts.ToArray());

                    // These group names come from Rs, the same constants WriteTableScript uses
                    // when writing them, so the groups found here are those export produced.
                    XPathNodeIterator triggerScriptsIterator = dbObjectsNodes.Current.Select(string.Format("./{0}/*", Rs.XmlElementTrigger));
                    XPathNodeIterator indexScriptsIterator = dbObjectsNodes.Current.Select(string.Format("./{0}/*", Rs.XmlElementIndex));

                    IList<string> triggerScripts = new List<string>();
                    IList<string> indexScripts = new List<string>();

                    while (triggerScriptsIterator.MoveNext())
                    {
                        triggerScripts.Add(triggerScriptsIterator.Current.Value);
                    }

                    while (indexScriptsIterator.MoveNext())
                    {
                        indexScripts.Add(indexScriptsIterator.Current.Value);
                    }

                    // An empty group is skipped rather than passing an empty array; views written
                    // by WriteTableScript have no trigger or index groups at all.
                    if (triggerScripts.Count > 0)
                    {
                        tableManager.CreateTriggers(triggerScripts.ToArray());
                    }

                    if (indexScripts.Count > 0)
                    {
                        tableManager.CreateIndexes(indexScripts.ToArray());
                    }
                }
            }
            else if (dbObjectType == DatabaseObjectType.View)
            {
                manager.CreateViewFromScript(scripts.ToArray());
            }
            else if (dbObjectType == DatabaseObjectType.StoredProcedure)
            {
                manager.CreateStoredProcedureFromScript(scripts.ToArray());
            }
            else if (dbObjectType == DatabaseObjectType.UserDefinedFunction)
            {
                manager.CreateUserDefinedFunctionFromScript(scripts.ToArray());
            }
        }

        /// <summary>
        /// Writes up to three sections of the selectable item tree in a fixed order: external
        /// objects, workflow element objects, then data-bound fields. Each method checks for a
        /// package file before writing its section, and importType is not used.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            CreateExternalDatabaseObjectsItemsList(writer, package);
            CreateWorkflowElementDatabaseObjectsItemsList(writer, package);
            CreateDataBoundWorkflowElementsObjectsItemsList(writer, package);
        }

        #endregion

        /// <summary>
        /// Runs the three export steps in order, each adding its own file to the package, between
        /// started and completed events. On any exception a Failure completion event is raised with
        /// the error and the exception is rethrown.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                // Exporting Database Objects.
                ExportWorkflowDatabaseObjects(package, definition);
                // Needs extraObjectsDataSource, which is only set in Init.
                ExportExternalDatabaseObjects(package, definition);

                ExportListFieldsData(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs()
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
        /// Calls the base setup first, then resolves the external objects data source by its fixed
        /// Guid through the workflow definition service's data manager.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            extraObjectsDataSource =
                    this.Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager
                      .GetDataSourceDefinition(Guid.Parse("4268360B-455C-4b12-A80E-DBE4AA83E3C1"));

        }

        #region Export Methods
        /// <summary>
        /// Loads the objects registered as Database externals for this workflow and inner-joins
        /// them on fldName against the catalog's Name column. Registered names with no catalog row
        /// are dropped. A name that matches several catalog rows produces several objects, and
        /// ScriptObjects later keeps only the first of them. Schema and type come from the catalog
        /// row.
        /// </summary>
        private void ExportExternalDatabaseObjects(DeploymentPackage package, ExportDefinitions definition)
        {
            EnumerableRowCollection<DataRow> externalObjects =
                GetExternalObjects(ExternalObjectType.Database, definition.WorkflowId).AsEnumerable();

            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
                {
                    EnumerableRowCollection<DataRow> databaseObjects = manager.GetDatabaseObjects().AsEnumerable();

                    IEnumerable<DatabaseObject> databaseObjectsToExport =
                        externalObjects.Join(databaseObjects,
                        ext => ext.Field<string>("fldName"),
                        dbobj => dbobj.Field<string>("Name"),
                        (ext, dbobj) => new DatabaseObject()
                        {
                            ObjectName = ext.Field<string>("fldName"),
                            ObjectSchemaName = dbobj.Field<string>("Schema"),
                            ObjectType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), dbobj.Field<string>("DatabaseObjectTypes"))
                        });

                    // The root element is written even when the join finds nothing, so an empty
                    // external objects file is still added to the package.
                    writer.WriteStartElement(Rs.XmlElementExternalDatabaseObjects);
                    if (databaseObjectsToExport.Count() > 0)
                    {
                        // Script Objects
                        ScriptObjects(manager, databaseObjectsToExport, writer);
                    }
                    writer.WriteEndElement();
                }

                // The writer was disposed at the end of the using block above, which flushed it;
                // the stream is rewound to the start before it is handed to the package.
                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameExternalDatabaseObjects, ms);
            }
        }

        /// <summary>
        /// Loads the workflow, reads the database catalog once, walks the whole element tree
        /// collecting objects that element properties refer to, and scripts them under the workflow
        /// objects root.
        /// </summary>
        private void ExportWorkflowDatabaseObjects(DeploymentPackage package, ExportDefinitions definition)
        {
            Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
            List<DatabaseObject> dbObjects = new List<DatabaseObject>();
            // The catalog table is fetched once here and reused for every element in the recursive
            // walk, instead of being queried per element.
            DataTable allDbObjects = GetDatabaseObjectsList();

            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    writer.WriteStartElement(Rs.XmlElementWorkflowDatabaseObjects);
                    // The workflow itself is the root of the recursive walk, so objects named by
                    // its own properties are collected last.
                    ExportWorkflowDatabaseObjects(workflow, allDbObjects, dbObjects);

                    using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
                    {
                        ScriptObjects(manager, dbObjects, writer);
                    }
                    writer.WriteEndElement();
                }

                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameWorkflowDatabaseObjects, ms);
            }
        }

        /// <summary>
        /// Depth-first walk over the values in the element's PropertyBag, visiting keys in sorted
        /// order so output is repeatable. Collection values are walked item by item and single
        /// elements recursively; the element's own objects are added after the loop. For a workflow
        /// W whose property holds activity A, which holds B, the order is B, A, then W.
        /// </summary>
        private void ExportWorkflowDatabaseObjects(WorkflowElement workflowElement, DataTable allDbObjects, List<DatabaseObject> dbObjects)
        {
            Type elementType = workflowElement.GetType();
            IPropertyBag bag = workflowElement.PropertyBag;
            List<string> visitedProperties = new List<string>();

            foreach (string getterKey in bag.PropertyGetters.OrderBy(s => s))
            {
                object got = bag.Get(getterKey);
                if (got != null)
                {
                    IWorkflowElementCollection elementCollection = got as IWorkflowElementCollection;
                    if (elementCollection != null)
                    {
                        foreach (WorkflowElement element in elementCollection)
                        {
                            ExportWorkflowDatabaseObjects(element, allDbObjects, dbObjects);
                        }
                    }

                    WorkflowElement elementInstance = got as WorkflowElement;

                    if (elementInstance != null)
                    {
                        ExportWorkflowDatabaseObjects(elementInstance, allDbObjects, dbObjects);
                    }
                }
            }

            GetWorkflowElementDbObjects(workflowElement, elementType, dbObjects, allDbObjects);
        }

        /// <summary>
        /// Selects list fields on all forms of the workflow that are bound to a table data source,
        /// skipping tables that Util reports as non-deployment system tables. It exports each
        /// distinct data source once, then scripts the gathered objects under the data-bound fields
        /// root.
        /// </summary>
        private void ExportListFieldsData(DeploymentPackage package, ExportDefinitions definition)
        {
            Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
            List<string> processedFields = new List<string>();

            List<DatabaseObject> dbObjects = new List<DatabaseObject>();

            IEnumerable<ListField> dbFields = workflow.Forms
                .SelectMany(form => form.Fields).OfType<ListField>()
                .Where(lf => lf.DataSource is DbTableDataSourceDefinition)
                .Where(lf => !Utility.Util.CheckIfNonDeploymentSystemTable(((DbTableDataSourceDefinition)lf.DataSource).TableName));

            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    writer.WriteStartElement(Rs.XmlElementDataboundFields);

                    // With no matching fields the root is still written empty and the file is
                    // still added.
                    if (dbFields.Count() > 0)
                    {
                        foreach (var dbField in dbFields)
                        {
                            // processedFields is shared across all fields, so two fields on the
                            // same FullName produce one object and one data file.
                            ExportListFieldData(package, processedFields, dbField, dbObjects);
                        }
                    }

                    using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
                    {
                        ScriptObjects(manager, dbObjects, writer);
                    }
                    writer.WriteEndElement();
                }

                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameDataBoundFields, ms);
            }
        }

        /// <summary>
        /// Turns a list field's table data source into a DatabaseObject, once per FullName. Views
        /// become View objects without row data. Tables become Table objects, and their current
        /// rows are saved with schema to FieldsData/&lt;CommandText&gt;.xml in the package.
        /// </summary>
        private void ExportListFieldData(DeploymentPackage package, List<string> processedFields, ListField listField, List<DatabaseObject> exportObjects)
        {
            DbTableDataSourceDefinition dbds = listField.DataSource as DbTableDataSourceDefinition;
            if (dbds != null)
            {
                // sanity check, an empty grid maps to an empty datasource
                if (string.IsNullOrEmpty(dbds.TableName))
                    return;

                if (!processedFields.Contains(dbds.FullName))
                {
                    processedFields.Add(dbds.FullName);

                    DatabaseObject dbObj = new DatabaseObject();

                    // A view only has its definition exported; no rows are saved for it.
                    if (dbds.IsView)
                    {
                        dbObj.ObjectName = dbds.TableName;
                        dbObj.ObjectSchemaName = dbds.SchemaName;
                        dbObj.ObjectType = DatabaseObjectType.View;
                    }
                    else
                    {
                        dbObj.ObjectName = dbds.TableName;
                        dbObj.ObjectSchemaName = dbds.SchemaName;
                        dbObj.ObjectType = DatabaseObjectType.Table;

                        // The DataTable is named after CommandText, and that name also becomes the
                        // data file's name.
                        DataTable dt = new DataTable(dbds.CommandText);

                        // When the executor is not an IDbTableDataSourceExecutor no data file is
                        // written, but the table is still added for scripting.
                        IDbTableDataSourceExecutor dbExecutor = dbds.GetExecutor() as IDbTableDataSourceExecutor;

                        if (dbExecutor != null)
                        {
                            // Called with an empty parameter dictionary, so the data source's
                            // command runs without parameter values.
                            dbExecutor.LoadDataTable(dt, new Dictionary<string, object>());

                            using (MemoryStream ms = new MemoryStream())
                            {
                                // The inline schema lets DataTable.ReadXml on import rebuild the
                                // same column names and types.
                                dt.WriteXml(ms, XmlWriteMode.WriteSchema);
                                ms.Flush();
                                ms.Position = 0;
                                package.AddFile(dbds.CommandText + ".xml", "FieldsData", ms);
                            }
                        }
                    }

                    exportObjects.Add(dbObj);
                }
            }
        }

        /// <summary>
        /// Writes one Object element per distinct ObjectName, carrying type, name and schema
        /// attributes and the script groups for its type. Deduplication is by name only, so a
        /// second object with the same name in another schema is skipped. Each object raises a
        /// Success event, or a Failure event and then a rethrow that stops the loop.
        /// </summary>
        private void ScriptObjects(DatabaseObjectsManager manager, IEnumerable<DatabaseObject> objectsToScript, XmlWriter writer)
        {
            List<string> processedObjects = new List<string>();

            foreach (DatabaseObject dbObject in objectsToScript)
            {
                if (processedObjects.Contains(dbObject.ObjectName))
                    continue;

                processedObjects.Add(dbObject.ObjectName);

                try
                {
                    StringCollection colDelete, colCreate;
                    writer.WriteStartElement(Rs.XmlElementObject);
                    writer.WriteAttributeString(Rs.XmlAttributeType, dbObject.ObjectType.ToString());
                    writer.WriteAttributeString(Rs.XmlAttributeName, dbObject.ObjectName);
                    writer.WriteAttributeString(Rs.XmlAttributeSchema, dbObject.ObjectSchemaName);

                    switch (dbObject.ObjectType)
                    {
                        case DatabaseObjectType.StoredProcedure:
                            colDelete = manager.ScriptStoredProcedure(dbObject.ObjectName);
                            colCreate = manager.ScriptStoredProcedure(dbObject.ObjectName);
                            WriteObjectScript(writer, colDelete, colCreate);
                            break;
                        case DatabaseObjectType.Table:
                            // Tables are scripted by WriteTableScript through their own table
                            // manager rather than through manager.
                            WriteTableScript(writer, dbObject);
                            break;
                        case DatabaseObjectType.UserDefinedFunction:
                            colDelete = manager.ScriptUserDefinedFunction(dbObject.ObjectName);
                            colCreate = manager.ScriptUserDefinedFunction(dbObject.ObjectName);
                            WriteObjectScript(writer, colDelete, colCreate);
                            break;
                        case DatabaseObjectType.View:
                            colDelete = manager.ScriptView(dbObject.ObjectName);
                            colCreate = manager.ScriptView(dbObject.ObjectName);
                            WriteObjectScript(writer, colDelete, colCreate);
                            break;
                    }

                    writer.WriteEndElement();
                    OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                    {
                        ItemName = dbObject.ObjectName,
                        Definition = Definition,
                        ItemType = dbObject.ObjectType.ToString()
                    });
                }
                catch (Exception ex)
                {
                    OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                    {
                        ItemName = dbObject.ObjectName,
                        Definition = Definition,
                        ItemType = dbObject.ObjectType.ToString(),
                        Error = ex
                    });
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes a DeleteScript group and a CreateScript group, each holding Script elements with
        /// one statement per CDATA section. For non-views it also writes Trigger and Index groups.
        /// ImportDbObjectStructure reads back the CreateScript, Trigger and Index groups by name.
        /// </summary>
        internal static void WriteTableScript(XmlWriter writer, DbTableDataSourceDefinition datasource)
        {
            using (DbTableManager manager = datasource.CreateTableManager())
            {
                string[] createScripts = manager.GetTableScripts();
                string[] deleteScripts = manager.GetTableScripts();

                writer.WriteStartElement("DeleteScript");
                foreach (string drop in deleteScripts)
                {
                    writer.WriteStartElement(Rs.XmlElementScript);
                    writer.WriteCData(drop);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("CreateScript");
                foreach (string create in createScripts)
                {
                    writer.WriteStartElement(Rs.XmlElementScript);
                    writer.WriteCData(create);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // Views have no trigger or index groups.
                if (!datasource.IsView)
                {
                    // Trigger Scripts
                    string[] triggerScripts = manager.GetTriggersScripts();
                    writer.WriteStartElement(Rs.XmlElementTrigger);
                    foreach (string trigger in triggerScripts)
                    {
                        writer.WriteStartElement(Rs.XmlElementScript);
                        writer.WriteCData(trigger);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    // Index Scripts
                    string[] indexScripts = manager.GetIndexesScripts();
                    writer.WriteStartElement(Rs.XmlElementIndex);
                    foreach (string index in indexScripts)
                    {
                        writer.WriteStartElement(Rs.XmlElementScript);
                        writer.WriteCData(index);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                }
            }
        }

        /// <summary>
        /// Adapts a DatabaseObject into a table data source carrying its name and schema, so the
        /// static overload can script it.
        /// </summary>
        private void WriteTableScript(XmlWriter writer, DatabaseObject table)
        {
            DbTableDataSourceDefinition datasource = new DbTableDataSourceDefinition()
                {
                    TableName = table.ObjectName,
                    SchemaName = table.ObjectSchemaName,
                };
            WriteTableScript(writer, datasource);
        }

        /// <summary>
        /// Same layout as the first two groups of WriteTableScript, one CDATA Script element per
        /// statement, for objects scripted through DatabaseObjectsManager.
        /// </summary>
        private void WriteObjectScript(XmlWriter writer, StringCollection deleteScript, StringCollection createScript)
        {
            writer.WriteStartElement("DeleteScript");
            foreach (string drop in deleteScript)
            {
                writer.WriteStartElement(Rs.XmlElementScript);
                writer.WriteCData(drop);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("CreateScript");
            foreach (string create in createScript)
            {
                writer.WriteStartElement(Rs.XmlElementScript);
                writer.WriteCData(create);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads every DeploymentActionsAttribute on the element's type, inherited ones included.
        /// Each attribute's DatabaseObjectField names a property of the element, and that
        /// property's value gives an object name. The names are inner-joined against the catalog.
        /// For example, DatabaseObjectField "ProcName" whose property holds "usp_Orders", matched
        /// by a catalog row with Name usp_Orders and type StoredProcedure, adds a StoredProcedure
        /// object usp_Orders.
        /// </summary>
        private void GetWorkflowElementDbObjects(WorkflowElement workflowElement, Type type, List<DatabaseObject> databaseObjects, DataTable allDbObjects)
        {
            var attributes =
                (DeploymentActionsAttribute[])type.GetCustomAttributes(typeof(DeploymentActionsAttribute), true);

            List<string> dbObjectsFields = new List<string>();

            foreach (var attribute in attributes)
            {
                string dbObject = string.Empty;

                if (attribute != null && !string.IsNullOrEmpty(attribute.DatabaseObjectField))
                {
                    // Looked up case-insensitively up the class chain; a null result means the
                    // attribute is ignored.
                    PropertyInfo dbField =
                        FindProperty(type, attribute.DatabaseObjectField);
                    Type propType = null;
                    if (dbField != null)
                    {
                        propType = dbField.PropertyType;
                        if (typeof(DbDataSourceDefinition).IsAssignableFrom(propType))
                        {
                            DbDataSourceDefinition ds = (DbDataSourceDefinition)
                                dbField.GetValue(workflowElement, null);
                            // Data sources on a non-default connection are skipped, since
                            // scripting and import only use the default connection.
                            if (ds != null && ds.UseDefaultConnection)
                            {
                                dbObject = ds.CommandText;
                            }
                        }
                        else if (typeof(String) == propType)
                        {
                            // String properties give the object name directly; properties of other
                            // types contribute nothing.
                            dbObject = (string)dbField.GetValue(workflowElement, null);
                        }

                        if (!String.IsNullOrEmpty(dbObject))
                        {
                            dbObjectsFields.Add(dbObject);
                        }
                    }
                }
            }

            // Names absent from the catalog are dropped, and the schema is always set to dbo
            // regardless of the catalog's Schema column.
            IEnumerable<DatabaseObject> objects = allDbObjects.AsEnumerable().Join(dbObjectsFields,
                            obj => obj.Field<string>("Name"),
                            dbObject => dbObject,
                            (obj, dbObject) => new DatabaseObject()
                            {
                                ObjectName = obj.Field<string>("Name"),
                                ObjectType =
                                    (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), obj.Field<string>("DatabaseObjectTypes")),
                                ObjectSchemaName = "dbo"
                            });

            databaseObjects.AddRange(objects);
        }

        #endregion

        #region Import methods

        private void ImportExternalDatabaseObjects(DeploymentPackage package, ImportDefinitions definition)
        {
            if (package.FileExists(Rs.FileNameExternalDatabaseObjects))
            {
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalDatabaseObjects)))
                {
                    XDocument doc = XDocument.Load(reader);
                    IEnumerable<XElement> datafunctionElements = doc.Elements().Where(e => e.Name == "ExternalDatabaseObject");
                    if (datafunctionElements.Count() > 0)
                    {

                        using (DatabaseObjectsManager manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
                        {
                            foreach (var dbObject in datafunctionElements)
                            {
                                IEnumerable<XElement> dbScriptElements = dbObject.Elements();
                                string[] scripts = new string[dbScriptElements.Count()];
                                for (int i = 0; i < scripts.Length; i++)
                                {
                                    scripts[i] = dbScriptElements.ElementAt(i).Value;
                                }
                                DatabaseObjectType dboType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), dbObject.Attribute("type").Value);

                                switch (dboType)
                                {
                                    case DatabaseObjectType.StoredProcedure:
                                        manager.CreateStoredProcedureFromScript(scripts);
                                        break;
                                    case DatabaseObjectType.Table:
                                        manager.CreateTableFromScript(scripts);
                                        break;
                                    case DatabaseObjectType.UserDefinedFunction:
                                        manager.CreateUserDefinedFunctionFromScript(scripts);
                                        break;
                                    case DatabaseObjectType.View:
                                        manager.CreateViewFromScript(scripts);
                                        break;
                                }

                                this.CountProcessedItems++;
                                this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                {
                                    ItemName = dbObject.Attribute("name").Value
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the rows of the external objects data source for one workflow and object type,
        /// passing them as the fldTWfGuid and fldType parameters; the caller reads fldName from the
        /// result.
        /// </summary>
        private DataTable GetExternalObjects(ExternalObjectType externalObjectType, Guid workflowId)
        {
            IDbTableDataSourceExecutor executor = extraObjectsDataSource.GetExecutor() as IDbTableDataSourceExecutor;

            var parameters = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            parameters.Add("fldTWfGuid", workflowId);
            parameters.Add("fldType", externalObjectType);

            executor.LoadDataTable(dt, parameters);

            return dt;
        }

        /// <summary>
        /// Adds a section named after the external objects element, with one Object item per object
        /// in the package file. Each item's Id and Name are the object's name attribute, with
        /// priority 100 and remove False. The selection XML later refers back to these names, which
        /// SelectDatabaseObjectsItems matches on.
        /// </summary>
        private void CreateExternalDatabaseObjectsItemsList(XmlWriter writer, DeploymentPackage package)
        {
            if (package.FileExists(Rs.FileNameExternalDatabaseObjects))
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementExternalDatabaseObjects);
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalDatabaseObjects)))
                {
                    XPathDocument document = new XPathDocument(reader);

                    XPathNodeIterator nodesIter = document.CreateNavigator().Select(string.Format("/{0}/*", Rs.XmlElementExternalDatabaseObjects));

                    while (nodesIter.MoveNext())
                    {
                        writer.WriteStartElement(Rs.XmlElementObject);
                        writer.WriteAttributeString(Rs.XmlAttributeType, nodesIter.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));
                        writer.WriteAttributeString(Rs.XmlAttributeId, string.Format("{0}", nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)));
                        writer.WriteAttributeString(Rs.XmlAttributeName, string.Format("{0}", nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)));
                        writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                        writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                        writer.WriteEndElement();
                    }

                }

                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Same item list as the external section, built from the workflow element objects file
        /// under its own section name.
        /// </summary>
        private void CreateWorkflowElementDatabaseObjectsItemsList(XmlWriter writer, DeploymentPackage package)
        {
            if (package.FileExists(Rs.FileNameWorkflowDatabaseObjects))
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementWorkflowDatabaseObjects);
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowDatabaseObjects)))
                {
                    XPathDocument document = new XPathDocument(reader);
                    XPathNodeIterator nodesIter = document.CreateNavigator().Select(string.Format("/{0}/*", Rs.XmlElementWorkflowDatabaseObjects));

                    while (nodesIter.MoveNext())
                    {
                        writer.WriteStartElement(Rs.XmlElementObject);
                        writer.WriteAttributeString(Rs.XmlAttributeType, nodesIter.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));
                        writer.WriteAttributeString(Rs.XmlAttributeId, nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty));
                        writer.WriteAttributeString(Rs.XmlAttributeName, nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty));
                        writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                        writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                        writer.WriteEndElement();
                    }

                }

                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Adds a section for data-bound fields. Each object's item gets a nested Structure option,
        /// and tables also get a Data option holding IncrementalOnly and Overwrite sub-options.
        /// Every option has remove False except Overwrite, which has remove True. GetAttributes
        /// later reads these remove values back, and SelectDatabaseObjectsItems inverts them into
        /// the flags used on import.
        /// </summary>
        private void CreateDataBoundWorkflowElementsObjectsItemsList(XmlWriter writer, DeploymentPackage package)
        {
            if (package.FileExists(Rs.FileNameWorkflowDatabaseObjects))
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementDataboundFields);
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDataBoundFields)))
                {
                    XPathDocument document = new XPathDocument(reader);
                    XPathNodeIterator nodesIter = document.CreateNavigator().Select(string.Format("/{0}/*", Rs.XmlElementDataboundFields));

                    while (nodesIter.MoveNext())
                    {
                        // Parsing checks the type; a value that is not a DatabaseObjectType name
                        // throws ArgumentException before anything is written for this item.
                        DatabaseObjectType dbObjType = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), nodesIter.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));
                        writer.WriteStartElement(Rs.XmlElementObject);
                        writer.WriteAttributeString(Rs.XmlAttributeType, dbObjType.ToString());
                        writer.WriteAttributeString(Rs.XmlAttributeId, string.Format("{0}", nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)));
                        writer.WriteAttributeString(Rs.XmlAttributeName, string.Format("{0}", nodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)));
                        writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                        writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);

                        writer.WriteStartElement(Rs.XmlElementObject);
                        writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeStructure);
                        writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                        writer.WriteAttributeString(Rs.XmlAttributeRemove, Boolean.FalseString);
                        writer.WriteEndElement();

                        // Only tables get the Data option, because only tables have row data in
                        // the package.
                        if (dbObjType == DatabaseObjectType.Table)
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
                        }
                        writer.WriteEndElement();
                    }

                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns the default connection's object catalog; callers read its Name, Schema and
        /// DatabaseObjectTypes columns.
        /// </summary>
        private static DataTable GetDatabaseObjectsList()
        {
            return DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager().GetDatabaseObjects(); ;
        }

        /// <summary>
        /// Walks from the given type up through its bases. DeclaredOnly limits each step to that
        /// level's own public instance properties, and names are compared ignoring case. The first
        /// hit wins, so a derived property hides a base property of the same name. Returns null
        /// when no level has a match.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string memberName)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (Type t in SelfAndBaseTypes(type))
            {
                MemberInfo[] members = t.FindMembers(MemberTypes.Property, flags, Type.FilterNameIgnoreCase, memberName);
                if (members.Length > 0) return (PropertyInfo)members[0];
            }
            return null;
        }
        /// <summary>
        /// Interfaces have no BaseType chain, so for an interface the type and every interface it
        /// inherits are gathered instead.
        /// </summary>
        private static IEnumerable<Type> SelfAndBaseTypes(Type type)
        {
            if (type.IsInterface)
            {
                List<Type> types = new List<Type>();
                AddInterface(types, type);
                return types;
            }

            return SelfAndBaseClasses(type);
        }

        /// <summary>
        /// Lazily yields the type, then each BaseType up to and including object.
        /// </summary>
        private static IEnumerable<Type> SelfAndBaseClasses(Type type)
        {
            while (type != null)
            {
                yield return type;
                type = type.BaseType;
            }
        }
        /// <summary>
        /// The Contains check stops an interface reached along several inheritance paths from being
        /// added or walked twice.
        /// </summary>
        private static void AddInterface(List<Type> types, Type type)
        {
            if (types.Contains(type)) return;
            types.Add(type);
            foreach (Type t in type.GetInterfaces()) AddInterface(types, t);
        }
        #endregion

        #region Table Data Export / Import methods
        /// <summary>
        /// Reads the table's saved rows and inserts them through the configured provider. When the
        /// table has an identity column, IDENTITY_INSERT is switched on so the saved fldId values
        /// are kept. Each row deletes any existing row with the same fldId before inserting its
        /// copy. Does nothing when the package has no data file for the table.
        /// </summary>
        private void ImportTableData(DbTableDataSourceDefinition ds, DeploymentPackage package, bool overwrite)
        {
            if (package.FileExists(@"FieldsData\" + ds.TableName + ".xml"))
            {
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(@"FieldsData\" + ds.TableName + ".xml")))
                {
                    DataTable dt = new DataTable(ds.TableName);

                    dt.ReadXml(reader);

                    // Doubling "]" keeps the name inside the [ ] delimiters; a null name becomes
                    // empty.
                    string quotedTableName = (ds.TableName ?? string.Empty).Replace("]", "]]");

                    var sqlProvider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
                    var command = sqlProvider.CreateCommandByCommandType(CommandType.Text, string.Empty);
                    // The name also sits inside a quoted SQL string here, so quotes are doubled as
                    // well: a'b]c becomes '[a''b]]c]'. ISNULL maps a table without an identity
                    // column to -1.
                    command.CommandText = string.Format("SELECT ISNULL(IDENT_CURRENT ('[{0}]'), -1)", quotedTableName.Replace("'", "''"));
                    int lastIdentity = Convert.ToInt32(sqlProvider.ExecuteScalar(command));
                    // The same command object is reused for every statement below and becomes the
                    // adapter's InsertCommand, so earlier parameters are cleared.
                    command.Parameters.Clear();

                    if (lastIdentity != -1)
                    {
                        command.CommandText = string.Format("SET IDENTITY_INSERT [{0}] ON", quotedTableName);
                        sqlProvider.ExecuteNonQuery(command);
                    }

                    // Overwrite empties the whole table first; without it, only rows whose fldId
                    // appears in the file are replaced.
                    if (overwrite)
                    {
                        command.CommandText = string.Format("DELETE FROM [{0}]", quotedTableName);
                        sqlProvider.ExecuteNonQuery(command);
                    }

                    var adapter = sqlProvider.GetDataAdapter();

                    // The adapter's insert command gets its text and parameters below.
                    adapter.InsertCommand = command;

                    Dictionary<string, DbType> cols = new Dictionary<string, DbType>();

                    foreach (DataColumn dataColumn in dt.Columns)
                    {
                        // Maps each column's CLR type to a DbType for its parameter, in column
                        // order, which the parameter names below follow.
                        cols.Add(dataColumn.ColumnName, DbTypeConvertor.ToDbType(dataColumn.DataType));
                    }

                    // Each row first deletes any existing row with the same fldId and then inserts
                    // its own copy, so the table must have a fldId column. With the columns fldId
                    // and fldName this builds "DELETE FROM [T] WHERE [fldId] = @fldId; INSERT INTO
                    // [T] ([fldId],[fldName]) VALUES (@fldId,@p1)". Column identifiers have
                    // "]" doubled, and columns other than fldId are bound as @p0, @p1, and so on.
                    string[] parameterNames = cols.Keys.Select((key, i) => key == "fldId" ? "fldId" : "p" + i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    adapter.InsertCommand.CommandText = string.Format(@"DELETE FROM [{0}] WHERE [{1}] = @{1};
 INSERT INTO [{0}] ([{2}]) VALUES (@{3})", quotedTableName, "fldId", string.Join("],[", cols.Keys.Select(k => k.Replace("]", "]]")).ToArray()), string.Join(",@", parameterNames));

                    int parameterIndex = 0;
                    foreach (var col in cols)
                    {
                        // Size -1 with a DBNull default; SourceColumn binds the parameter to that
                        // row column when Update runs.
                        var param = sqlProvider.CreateInParameter(parameterNames[parameterIndex++], col.Value, -1, DBNull.Value);
                        param.SourceColumn = col.Key;
                        adapter.InsertCommand.Parameters.Add(param);
                    }

                    // Update runs InsertCommand for each row the table holds in Added state, so
                    // each row does its delete and then its insert.
                    adapter.Update(dt);

                    command.Parameters.Clear();

                    // SQL Server allows IDENTITY_INSERT on for only one table per session, so it
                    // is switched off before another table is imported.
                    if (lastIdentity != -1)
                    {
                        command.CommandText = string.Format("SET IDENTITY_INSERT [{0}] OFF", quotedTableName);
                        sqlProvider.ExecuteNonQuery(command);
                    }
                }
            }
        }
        private void ImportListFieldsData(DeploymentPackage package, ImportDefinitions definition)
        {
            Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);

            if (package.FileExists(Rs.FileNameDataBoundFields))
            {

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDataBoundFields)))
                {
                    try
                    {
                        // Move the XmlReader to the root node
                        reader.MoveToContent();
                        reader.Read();
                        do
                        {
                            string schemaName = reader.GetAttribute(Rs.XmlAttributeSchema);
                            string tableName = reader.GetAttribute("tableName");
                            string objName = reader.GetAttribute(Rs.XmlAttributeName);
                            bool overwrite = bool.Parse(reader.GetAttribute(Rs.XmlAttributeOverwrite));
                            List<string> tableScripts = new List<string>();

                            reader.Read();

                            if (reader.Name == "TableScripts")
                            {
                                reader.Read();
                                do
                                {
                                    tableScripts.Add((reader.ReadElementContentAsString()));
                                }
                                while (reader.Name != "TableScripts" && !reader.EOF);
                            }

                            DbTableDataSourceDefinition datasource = new DbTableDataSourceDefinition();
                            datasource.TableName = tableName;
                            datasource.SchemaName = schemaName;
                            datasource.UseDefaultConnection = true;

                            using (DbTableManager tableManager = datasource.CreateTableManager())
                            {
                                if (!tableManager.Exists())
                                {
                                    tableManager.CreateTable(tableScripts.ToArray());
                                    this.ImportTableData(datasource, package, overwrite);
                                    reader.Read();
                                }
                            }
                        }
                        while (reader.Name != "DataboundFields" && !reader.EOF);
                    }
                    catch (XmlException)
                    {
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes the DatabaseObjects root that ImportDatabaseObjects reads, with the three
        /// sections in the order external, workflow, data-bound; objects are later imported in this
        /// order.
        /// </summary>
        protected override void SelectImportItems(
            System.Xml.XmlWriter writer,
            DeploymentPackage package,
            ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);


            writer.WriteStartElement("DatabaseObjects");

            SelectDatabaseObjectsItems(writer, package, definition, Rs.FileNameExternalDatabaseObjects, Rs.XmlElementExternalDatabaseObjects);
            SelectDatabaseObjectsItems(writer, package, definition, Rs.FileNameWorkflowDatabaseObjects, Rs.XmlElementWorkflowDatabaseObjects);
            SelectDatabaseObjectsItems(writer, package, definition, Rs.FileNameDataBoundFields, Rs.XmlElementDataboundFields);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the package file into an editable XmlDocument and parses the user's ObjectsXml.
        /// For each item GetItemsToImport selects for this section, it finds the package element
        /// with the same name and adds structure, data, incremental and overwrite attributes. It
        /// then copies that element into the writer. Without ObjectsXml nothing is written for the
        /// section, and selected names missing from the file are skipped.
        /// </summary>
        private void SelectDatabaseObjectsItems(System.Xml.XmlWriter writer, DeploymentPackage package, ImportDefinitions definition, string fileName, string sectionName)
        {
            XmlDocument containerData = null;

            if (package.FileExists(fileName))
            {
                containerData = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(fileName)))
                {
                    // read file from the package
                    containerData.Load(reader);
                }
            }
            else
            {
                // A missing file is reported through DeploymentThrowUtil; containerData stays
                // null, and the null check below then skips the section.
                DeploymentThrowUtil.DeploymentException(String.Format("The file {0} is not found", fileName));
            }

            if (!string.IsNullOrEmpty(definition.ObjectsXml) && containerData != null)
            {
                XPathNavigator navigator = containerData.CreateNavigator();
                XPathDocument xpathDoc = null;

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                {
                    xpathDoc = new XPathDocument(reader);
                }

                XPathNodeIterator importNodesIter = GetItemsToImport(xpathDoc, sectionName);

                while (importNodesIter.MoveNext())
                {
                    // Picks the first element under the section root whose name attribute equals
                    // the selected item's name.
                    XPathNavigator nav = navigator.SelectSingleNode(string.Format("/{0}/*[@{1} = '{2}']", sectionName, Rs.XmlAttributeName, importNodesIter.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)));

                    if (nav != null)
                    {
                        // The attributes are added to the in-memory document only; the package
                        // file itself is not changed.
                        if (nav.CanEdit)
                        {
                            XPathNodeIterator childrenNodes = importNodesIter.Current.SelectChildren(XPathNodeType.Element);

                            Dictionary<string, bool> dbObjectsAttributes = new Dictionary<string, bool>();

                            GetAttributes(childrenNodes, dbObjectsAttributes);

                            bool value = false;

                            // Spaces are removed because GetAttributes stores option names with
                            // spaces stripped, so the lookup key has to match.
                            string incrName = Rs.XmlAttributeIncrementalOnly.Replace(" ", string.Empty);

                            // Each flag is the inverse of its option's remove value, with a
                            // default when the option is absent: structure True, data False,
                            // incremental True, overwrite False. With the default data-bound items
                            // for a table (Structure, Data and IncrementalOnly remove False,
                            // Overwrite remove True), this gives structure, data and incremental
                            // True and overwrite False.
                            nav.CreateAttribute(string.Empty, Rs.XmlAttributeStructure, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeStructure, out value) ? (!value).ToString() : bool.TrueString);
                            nav.CreateAttribute(string.Empty, Rs.XmlAttributeData, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeData, out value) ? (!value).ToString() : bool.FalseString);
                            nav.CreateAttribute(string.Empty, incrName, string.Empty, dbObjectsAttributes.TryGetValue(incrName, out value) ? (!value).ToString() : bool.TrueString);
                            nav.CreateAttribute(string.Empty, Rs.XmlAttributeOverwrite, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeOverwrite, out value) ? (!value).ToString() : bool.FalseString);
                        }

                        // Copies the element, with its added flags and its script groups, into the
                        // selection document that ImportDatabaseObjects walks.
                        nav.WriteSubtree(writer);
                    }
                }
            }
        }

        /// <summary>
        /// Reads each selected child's remove value into the dictionary. The key is the type
        /// attribute, or when there is none, the name attribute with spaces removed. Dictionary.Add
        /// throws on a repeated key, and bool.Parse throws when remove is missing or not a boolean.
        /// </summary>
        private void GetAttributes(XPathNodeIterator importNodeChildren, Dictionary<string, bool> dbObjectsAttributes)
        {
            while (importNodeChildren.MoveNext())
            {
                string name = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeType, string.Empty);
                if (name == string.Empty)
                    name = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeName, string.Empty).Replace(" ", string.Empty);
                string remove = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeRemove, string.Empty);

                dbObjectsAttributes.Add(name, bool.Parse(remove));

                // Only the Data option is descended into, so its IncrementalOnly and Overwrite
                // sub-options land in the same flat dictionary.
                if (name == Rs.XmlAttributeData)
                {
                    XPathNodeIterator data = importNodeChildren.Current.SelectChildren(XPathNodeType.Element);
                    GetAttributes(data, dbObjectsAttributes);
                }
            }
        }
    }
}
