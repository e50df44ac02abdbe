/*
 * Selects the user and external data models named in an import definition from a deployment
 * package's XML files, then deploys them: structures are applied through the entity data model
 * service, and table rows are loaded from per-table XML files for user models flagged for data.
 * Each Select method copies the matching model elements into an XmlWriter. Each Import method
 * replays that output from a memory stream, deserializes every model and records its import flags.
 * ImportDataModels then applies all structures before any table data is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using DataModelSerializer = SelleZo.Sequence.Data.EntityModelWorkspaceService.DataModelSerializer;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.Deployment {
    partial class DataModelsDeploymentManager {
        /// <summary>
        /// Wraps the selected user models in one root element, so the reader in
        /// ImportUserDataModels gets a single document whose root's children are the models.
        /// </summary>
        private void SelectImportUserDataModelItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            writer.WriteStartElement(Rs.XmlElementUserDataModels);

            SelectUserDataModels(writer, package, definition);

            writer.WriteEndElement();
        }

        private void SelectUserDataModels(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            XmlDocument doc = null;

            // A missing file is passed to DeploymentThrowUtil with a message naming it; doc then
            // stays null, which the null check below relies on.
            if (package.FileExists(Rs.FileNameUserDataModels)) {
                doc = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameUserDataModels))) {
                    doc.Load(reader);
                }
            } else {
                Deployment.Utility.DeploymentThrowUtil.DeploymentException(string.Format("The file {0} is not found", Rs.FileNameUserDataModels));
            }

            // With no object list in the definition nothing is written, so the wrapper element
            // stays empty and no user model is imported.
            if (!String.IsNullOrEmpty(definition.ObjectsXml)) {
                if (doc != null) {
                    var nav = doc.CreateNavigator();

                    var resolver = new XmlNamespaceManager(nav.NameTable);
                    // The model elements in the package file live in this namespace, so every
                    // XPath step below uses the metadata prefix.
                    resolver.AddNamespace("metadata", "http://galvirix.com/sequence/2008/03/metadata");

                    XPathDocument defnpath = null;

                    using (XmlReader readers = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml))) {
                        defnpath = new XPathDocument(readers);
                    }

                    // Entries of the definition under the user data models element; each entry's
                    // Name attribute is compared with a model namespace below.
                    var objsToImport = GetItemsToImport(defnpath, Rs.XmlElementUserDataModels);

                    var dataModelsItr = nav.Select(string.Format("/{0}/metadata:{1}", Rs.XmlElementUserDataModels, Rs.XmlElementEntityModelWorkspaceDataModel), resolver);

                    // First pass stamps each model element with a Namespace attribute copied from
                    // its namespace child element, so the second pass can match a model with one
                    // attribute predicate.
                    while (dataModelsItr.MoveNext()) {
                        var fragmentElement = dataModelsItr.Current.SelectSingleNode(string.Format("./metadata:{0}", Rs.XmlElementEntityModelFragment), resolver);
                        var nameSpaceElement = dataModelsItr.Current.SelectSingleNode(string.Format("./metadata:{0}", Rs.XmlElementEntityModelNamespace), resolver).Value;

                        // Parsing throws XmlException when a model's stored fragment text is not
                        // well-formed XML, which ends the whole selection.
                        using (XmlReader readers = XmlReaderUtil.CreateSafeXmlReader(new StringReader(fragmentElement.Value.Trim()))) {
                            XDocument.Load(readers, LoadOptions.PreserveWhitespace);
                        }

                        if (dataModelsItr.Current.CanEdit) {
                            dataModelsItr.Current.CreateAttribute(string.Empty, Rs.XmlAttributeNamespace, string.Empty, nameSpaceElement);
                        }
                    }

                    while (objsToImport.MoveNext()) {
                        // Finds the model whose stamped Namespace attribute equals the entry's
                        // Name; an entry with no matching model is skipped and writes nothing.
                        var ns = nav.SelectSingleNode(string.Format("/{0}/*[@{1} = \"{2}\"]", Rs.XmlElementUserDataModels, Rs.XmlAttributeNamespace, objsToImport.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)), resolver);

                        if (ns != null) {
                            if (ns.CanEdit) {
                                var children = objsToImport.Current.SelectChildren(XPathNodeType.Element);
                                var dbObjectsAttributes = new Dictionary<string, bool>();

                                // The entry's child elements become a flat map from option key to
                                // its Remove flag, built by GetAttributes.
                                GetAttributes(children, dbObjectsAttributes);

                                bool fieldValue = false;
                                // Spaces are removed so this key matches the keys GetAttributes
                                // builds from Name attributes.
                                string incrementalParam = Rs.XmlAttributeIncrementalOnly.Replace(" ", string.Empty);

                                // Each flag written is the negation of the entry's Remove value,
                                // with a default when the option is absent: Structure and the
                                // incremental flag default to True, Data and Overwrite to False.
                                // For example, a Data child with Remove="false" yields
                                // Data="True", and an entry with no Structure child yields
                                // Structure="True".
                                ns.CreateAttribute(string.Empty, Rs.XmlAttributeStructure, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeStructure, out fieldValue) ? (!fieldValue).ToString() : true.ToString());
                                ns.CreateAttribute(string.Empty, Rs.XmlAttributeData, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeData, out fieldValue) ? (!fieldValue).ToString() : false.ToString());
                                ns.CreateAttribute(string.Empty, incrementalParam, string.Empty, dbObjectsAttributes.TryGetValue(incrementalParam, out fieldValue) ? (!fieldValue).ToString() : true.ToString());
                                ns.CreateAttribute(string.Empty, Rs.XmlAttributeOverwrite, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeOverwrite, out fieldValue) ? (!fieldValue).ToString() : false.ToString());
                            }

                            // The model element, now carrying these attributes, is copied to the
                            // output, where ImportUserDataModels reads the flags back.
                            ns.WriteSubtree(writer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same wrapper pattern as the user models, under the external data models element.
        /// </summary>
        private void SelectImportExternalDataModelItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            writer.WriteStartElement(Rs.XmlElementExternalDataModels);

            SelectExternalDataModels(writer, package, definition);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors SelectUserDataModels for the external models file, but takes each model's
        /// namespace from its fragment and writes matched models without any import flag
        /// attributes.
        /// </summary>
        private void SelectExternalDataModels(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            XmlDocument doc = null;

            if (package.FileExists(Rs.FileNameExternalDataModels)) {
                doc = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalDataModels))) {
                    doc.Load(reader);
                }
            } else {
                Deployment.Utility.DeploymentThrowUtil.DeploymentException(string.Format("The file {0} is not found", Rs.FileNameExternalDataModels));
            }

            if (!String.IsNullOrEmpty(definition.ObjectsXml)) {
                if (doc != null) {
                    var nav = doc.CreateNavigator();
                    // Namespace of the elements under the fragment's root; needed to locate the
                    // entity container element.
                    XNamespace ns = @"http://galvirix.com/sequence/2010/11/data/modeling";

                    var resolver = new XmlNamespaceManager(nav.NameTable);
                    resolver.AddNamespace("metadata", "http://galvirix.com/sequence/2008/03/metadata");

                    XPathDocument defnpath = null;

                    using (XmlReader readers = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml))) {
                        defnpath = new XPathDocument(readers);
                    }

                    var objsToImport = GetItemsToImport(defnpath, Rs.XmlElementExternalDataModels);

                    var dataModelsItr = nav.Select(string.Format("/{0}/metadata:{1}", Rs.XmlElementExternalDataModels, Rs.XmlElementEntityModelWorkspaceDataModel), resolver);

                    while (dataModelsItr.MoveNext()) {
                        var fragmentElement = dataModelsItr.Current.SelectSingleNode(string.Format("./metadata:{0}", Rs.XmlElementEntityModelFragment), resolver);

                        XDocument doc2 = null;

                        // The fragment is parsed to read its entity container's Namespace
                        // attribute; a fragment lacking that element or attribute throws
                        // NullReferenceException on the next lines.
                        using (XmlReader readers = XmlReaderUtil.CreateSafeXmlReader(new StringReader(fragmentElement.Value.Trim()))) {
                            doc2 = XDocument.Load(readers, LoadOptions.PreserveWhitespace);
                        }
                        if (dataModelsItr.Current.CanEdit) {
                            dataModelsItr.Current.CreateAttribute(string.Empty, Rs.XmlAttributeNamespace, string.Empty, doc2.Root.Element(ns + Rs.XmlElementEntityContainer).Attribute(Rs.XmlAttributeNamespace).Value);
                        }
                    }

                    while (objsToImport.MoveNext()) {
                        // Unlike the user path, the entry's Name is compared with the text of the
                        // model's namespace child element, not with the stamped attribute.
                        var dataModel = nav.SelectSingleNode(string.Format("/{0}/metadata:{1}[metadata:{2} = \"{3}\"]", Rs.XmlElementExternalDataModels, Rs.XmlElementEntityModelWorkspaceDataModel, Rs.XmlElementEntityModelNamespace, objsToImport.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)), resolver);

                        if (dataModel != null) {
                            dataModel.WriteSubtree(writer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// User models come first and external models are appended; every structure flagged for
        /// import is applied in one ModifyDataModels call before any table data is loaded, so rows
        /// are written against the updated models.
        /// </summary>
        private void ImportDataModels(DeploymentPackage package, ImportDefinitions definition) {
            var dataModelSvc = Service.Engine.GetService<IEntityDataModelService>();
            var workspace = Service.Engine.GetService<IEntityModelWorkspace>();

            var dataModels = ImportUserDataModels(package, definition);
            dataModels.AddRange(ImportExternalDataModels(package, definition));

            dataModelSvc.ModifyDataModels(dataModels.Where(info => info.ImportStructure).Select(info => info.DataModel));

            foreach (var info in dataModels.Where(info => info.ImportData)) {
                ImportDataModelData(info.DataModel, workspace, package, info.Overwrite);
            }
        }

        /// <summary>
        /// Writes the user selection into memory, reloads it, deserializes each model element and
        /// pairs it with the Structure, Data and Overwrite flags written by SelectUserDataModels.
        /// </summary>
        private List<EntityDataModelImportInfo> ImportUserDataModels(DeploymentPackage package, ImportDefinitions definition) {
            var dataModelSerializer = new DataModelSerializer();
            EntityNamespace elementName = null;
            var dataModels = new List<EntityDataModelImportInfo>();

            using (var stream = new MemoryStream()) {
                // Disposing the writer completes the XML in the stream; the stream is then rewound
                // so the reader starts at the first byte.
                using (XmlWriter writer = XmlWriter.Create(stream)) {
                    SelectImportUserDataModelItems(writer, package, definition);
                }

                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                try {
                    XNamespace ns = @"http://galvirix.com/sequence/2008/03/metadata";
                    XDocument xDoc;

                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(stream)) {
                        xDoc = XDocument.Load(reader);
                    }

                    // Elements are matched in the metadata namespace, as they keep it when copied
                    // by WriteSubtree.
                    foreach (var elem in xDoc.Root.Elements(ns + Rs.XmlElementEntityModelWorkspaceDataModel)) {
                        // Declared outside the loop so the catch block can name the model that
                        // failed; it is still null if the failure comes before the first model.
                        elementName = (EntityNamespace)elem.Attribute(Rs.XmlAttributeNamespace).Value;
                        var dataModel = dataModelSerializer.Deserialize(elem.ToString());

                        bool importStructure = false;
                        bool importData = false;
                        bool overwrite = false;

                        dataModel.EntityModelNamespace = (string)elementName;
                        // TryParse leaves a flag false when its text is not a boolean; a missing
                        // attribute instead throws when Value is read.
                        bool.TryParse(elem.Attribute(Rs.XmlAttributeStructure).Value, out importStructure);
                        bool.TryParse(elem.Attribute(Rs.XmlAttributeData).Value, out importData);
                        bool.TryParse(elem.Attribute(Rs.XmlAttributeOverwrite).Value, out overwrite);

                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                            CustomMessage = string.Format("Preparing UserDataModel {0} for import.", elementName)
                        });

                        var dataModelInfo = new EntityDataModelImportInfo(dataModel, importStructure, importData, overwrite);
                        dataModels.Add(dataModelInfo);

                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                            CustomMessage = string.Format("UserDataModel {0} is ready for import.", elementName)
                        });
                    }
                } catch (Exception ex) {
                    // One failure event carries the definition and exception, then the rethrow
                    // lets Import report overall failure.
                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) {
                        ItemName = (string)elementName,
                        Definition = definition,
                        ItemType = "UserDataModel",
                        Error = ex
                    });
                    throw;
                }
            }

            return dataModels;
        }

        /// <summary>
        /// Resolves the model against the workspace, takes the data sources of its default
        /// container, unwraps each to its underlying source and keeps only database table sources;
        /// each table's rows are loaded between importing and imported events that carry the
        /// manager's Definition property.
        /// </summary>
        private void ImportDataModelData(EntityDataModel dataModel, IEntityModelWorkspace workspace, DeploymentPackage package, bool overwrite) {
            var dataSources = dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.DataSources.Select(ds => ds.UnderlinedDataSource).OfType<DbTableDataSourceDefinition>();

            foreach (var ds in dataSources) {
                OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                    ItemName = ds.TableName,
                    Definition = this.Definition,
                    ItemType = "TableData"
                });

                ImportTableData(ds, package, overwrite);

                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                    ItemName = ds.TableName,
                    Definition = this.Definition,
                    ItemType = "TableData"
                });
            }
        }

        /// <summary>
        /// Same replay as ImportUserDataModels over the external selection, but the flags are
        /// fixed: structure only, no data and no overwrite, so ImportDataModels never loads table
        /// data for these models.
        /// </summary>
        private List<EntityDataModelImportInfo> ImportExternalDataModels(DeploymentPackage package, ImportDefinitions definition) {
            var dataModelSerializer = new DataModelSerializer();
            EntityNamespace elementName = null;
            var dataModels = new List<EntityDataModelImportInfo>();

            using (var stream = new MemoryStream()) {
                using (XmlWriter writer = XmlWriter.Create(stream)) {
                    SelectImportExternalDataModelItems(writer, package, definition);
                }

                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                try {
                    XNamespace ns = @"http://galvirix.com/sequence/2008/03/metadata";
                    XDocument xDoc;

                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(stream)) {
                        xDoc = XDocument.Load(reader);
                    }

                    foreach (var elem in xDoc.Root.Elements(ns + Rs.XmlElementEntityModelWorkspaceDataModel)) {
                        elementName = (EntityNamespace)elem.Attribute(Rs.XmlAttributeNamespace).Value;
                        var dataModel = dataModelSerializer.Deserialize(elem.ToString());

                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                            CustomMessage = string.Format("Preparing ExternalDataModel {0} for import.", elementName)
                        });

                        var dataModelInfo = new EntityDataModelImportInfo(dataModel, true, false, false);
                        dataModels.Add(dataModelInfo);

                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) {
                            CustomMessage = string.Format("ExternalDataModel {0} is ready for import.", elementName)
                        });
                    }
                } catch (Exception ex) {
                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) {
                        ItemName = (string)elementName,
                        Definition = definition,
                        ItemType = "ExternalDataModel",
                        Error = ex
                    });
                    throw;
                }
            }

            return dataModels;
        }

        /// <summary>
        /// Loads rows for one table from FieldsData\&lt;table&gt;.xml in the package; nothing is
        /// done when that file is absent or the table does not exist in the configured database.
        /// </summary>
        private void ImportTableData(DbTableDataSourceDefinition ds, DeploymentPackage package, bool overwrite) {
            if (package.FileExists(@"FieldsData\" + ds.TableName + ".xml")) {
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(@"FieldsData\" + ds.TableName + ".xml"))) {
                    var tableData = new DataTable(ds.TableName);
                    tableData.ReadXml(reader);

                    // Escaped for bracket-quoted identifiers; where the bracketed name also sits
                    // inside a quoted string literal, EscapeLiteral is applied on top.
                    string schemaName = EscapeIdentifier(ds.SchemaName);
                    string tableName = EscapeIdentifier(ds.TableName);

                    DataProvider dataProvider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
                    var cmd = dataProvider.CreateCommandByCommandType(CommandType.Text, string.Empty);
                    // OBJECT_ID with type 'U' matches only user tables, so the scalar is bit 1
                    // when the table exists and 0 otherwise.
                    cmd.CommandText = string.Format(@"
IF OBJECT_ID(N'[{0}].[{1}]', 'U') IS NOT NULL
	SELECT CAST(1 AS bit)
ELSE
	SELECT	CAST(0 AS bit)", EscapeLiteral(schemaName), EscapeLiteral(tableName));

                    if (Convert.ToBoolean(dataProvider.ExecuteScalar(cmd))) {
                        cmd.Parameters.Clear();
                        // IDENT_CURRENT is NULL for a table without an identity column, which
                        // ISNULL turns into -1; IDENTITY_INSERT is switched on, and later off,
                        // only for tables that have one, so saved identity values can be inserted.
                        cmd.CommandText = string.Format("SELECT ISNULL(IDENT_CURRENT ('[{0}].[{1}]'), -1)", EscapeLiteral(schemaName), EscapeLiteral(tableName));
                        int table_ident = Convert.ToInt32(dataProvider.ExecuteScalar(cmd));

                        cmd.Parameters.Clear();
                        if (table_ident != -1) {
                            cmd.CommandText = string.Format("SET IDENTITY_INSERT [{0}].[{1}] ON", schemaName, tableName);
                            dataProvider.ExecuteNonQuery(cmd);
                        }

                        // With overwrite every existing row is deleted first; without it, rows
                        // sharing a fldId are still replaced one by one by the insert command
                        // below.
                        if (overwrite) {
                            cmd.CommandText = string.Format("DELETE FROM [{0}].[{1}]", schemaName, tableName);
                            dataProvider.ExecuteNonQuery(cmd);
                        }

                        DbDataAdapter adapter = dataProvider.GetDataAdapter();
                        // The adapter's insert command is the same object as cmd, so parameters
                        // added through either reference go into one collection.
                        adapter.InsertCommand = cmd;

                        // Columns come from the XML data in their order, each mapped from its CLR
                        // type to a DbType by DbTypeConvertor.
                        var columnsList = new Dictionary<string, DbType>();

                        foreach (DataColumn column in tableData.Columns) {
                            columnsList.Add(column.ColumnName, DbTypeConvertor.ToDbType(column.DataType));
                        }

                        var parameterNames = new Dictionary<string, string>();
                        int parameterIndex = 0;

                        foreach (var key in columnsList.Keys) {
                            // Parameters are named by column position except fldId, which keeps
                            // its own name for the DELETE clause; for columns fldId, Name, Price
                            // the names are fldId, p1, p2, since the index also advances past
                            // fldId.
                            parameterNames.Add(key, key == "fldId" ? "fldId" : "p" + parameterIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            parameterIndex++;
                        }

                        // Each row runs as delete-then-insert keyed on fldId, so re-importing a
                        // row replaces it. Example: DELETE FROM [s].[t] WHERE [fldId] = @fldId;
                        // INSERT INTO [s].[t] ([fldId],[Name],[Price]) VALUES (@fldId,@p1,@p2).
                        adapter.InsertCommand.CommandText = string.Format(@"DELETE FROM [{0}].[{1}] WHERE [{2}] = @{3};
                           INSERT INTO [{4}].[{5}] ([{6}]) VALUES (@{7})"
                                                        , schemaName, tableName, "fldId", "fldId", schemaName, tableName,
                                                        String.Join("],[", columnsList.Keys.Select(key => EscapeIdentifier(key)).ToArray()),
                                                        String.Join(",@", columnsList.Keys.Select(key => parameterNames[key]).ToArray()));

                        foreach (var columnInfo in columnsList) {
                            string parameterName = parameterNames[columnInfo.Key];
                            // For SQL Server time columns the parameter is created as
                            // SqlDbType.Time; other columns use the provider's DbType parameter.
                            // SourceColumn binds each parameter to its row value.
                            if (columnInfo.Value == DbType.Time && cmd is SqlCommand) {
                                (cmd as SqlCommand).AddInParameter(parameterName, SqlDbType.Time, -1, DBNull.Value);
                                (cmd as SqlCommand).Parameters[parameterName].SourceColumn = columnInfo.Key;
                            } else {
                                var param = dataProvider.CreateInParameter(parameterName, columnInfo.Value, -1, DBNull.Value);
                                param.SourceColumn = columnInfo.Key;
                                adapter.InsertCommand.Parameters.Add(param);
                            }
                        }

                        // Rows loaded by DataTable.ReadXml are in the Added state, so Update runs
                        // the insert command once per row.
                        adapter.Update(tableData);

                        // The row parameters are cleared so they are not sent with the
                        // IDENTITY_INSERT OFF statement.
                        cmd.Parameters.Clear();
                        if (table_ident != -1) {
                            cmd.CommandText = string.Format("SET IDENTITY_INSERT [{0}].[{1}] OFF", schemaName, tableName);
                            dataProvider.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doubles closing brackets so a name can sit inside [ ]; a null name becomes an empty
        /// string.
        /// </summary>
        private static string EscapeIdentifier(string name) {
            return name == null ? string.Empty : name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for T-SQL string literals; here it only receives EscapeIdentifier
        /// results, which are never null.
        /// </summary>
        private static string EscapeLiteral(string value) {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Flattens an import entry's option elements into a key-to-Remove map. The key is the Type
        /// attribute, or when that is empty the Name attribute with spaces removed. bool.Parse
        /// throws FormatException when Remove is missing or not a boolean, and a repeated key
        /// throws from Dictionary.Add. Children of the Data option are walked recursively into the
        /// same map.
        /// </summary>
        private void GetAttributes(XPathNodeIterator importNodeChildren, Dictionary<string, bool> dbObjectsAttributes) {
            while (importNodeChildren.MoveNext()) {
                string attributeValue = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeType, string.Empty);
                if (attributeValue == string.Empty) {
                    attributeValue = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeName, string.Empty).Replace(" ", string.Empty);
                }
                var bValue = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeRemove, string.Empty);
                dbObjectsAttributes.Add(attributeValue, bool.Parse(bValue));

                if (attributeValue == Rs.XmlAttributeData) {
                    var childrenCollection = importNodeChildren.Current.SelectChildren(XPathNodeType.Element);
                    GetAttributes(childrenCollection, dbObjectsAttributes);
                }
            }
        }
    }
}
