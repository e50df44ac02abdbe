/*
 * Exports and imports the rows of dashboard-related database tables listed in an embedded XML
 * resource. Both directions walk that list sorted by its numeric order attribute. Export runs each
 * table's SQL script once per definition item of the matching type, with the item's Id bound to
 * @id, merges the results, and stores each table as its own XML file with schema. It also writes
 * an index file recording which tables were scripted. Import reads the index and, for each listed
 * table marked scripted, loads that table's file and writes every row through a table data source
 * executor, matching rows on the table's key fields.
 */
namespace SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Monitoring;
    using SelleZo.Sequence.Data;
    using Utility;
    using SelleZo.Sequence.Utility;

    internal sealed class TablesDashboardDeploymentManager : DashboardDeploymentManager
    {
        internal TablesDashboardDeploymentManager(DashboardDeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, DashboardExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            this.CountProcessedItems = 0;

            try
            {
                // Per-table errors are caught inside ExportTables and reported as item failures.
                // Only errors outside that per-table handling reach the catch below.
                this.ExportTables(package, definition);

                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });

                throw;
            }
        }

        internal override void Import(DeploymentPackage package, DashboardImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            this.CountProcessedItems = 0;

            try
            {
                ImportTables(package, definition);

                this.OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                this.OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });

                throw;
            }
        }

        private void ExportTables(DeploymentPackage package, DashboardExportDefinition definition)
        {
            // The table list comes from the assembly's embedded resource, not from the package, so
            // export and import share one definition of the tables.
            var listDoc = GetTablesListFromXml();

            using (var stream = new MemoryStream())
            {
                using (var w = XmlWriter.Create(stream))
                {
                    w.WriteStartElement(Rs.XmlElementTables);
                    // Sorts by the order attribute. A value that does not parse sorts as 0 because
                    // TryParse leaves ord at 0. For example, orders "2", "x", "1" are processed as
                    // x, 1, 2. OrderBy is stable, so ties keep document order.
                    foreach (var ele in listDoc.Descendants(Rs.XmlElementlTable).OrderBy(el => { int ord = 0; int.TryParse(el.Attribute(Rs.XmlAttributeOrder).Value, out ord); return ord; }))
                    {
                        var tableName = ele.Attribute(Rs.XmlAttributeName).Value;
                        var tableSchema = ele.Attribute(Rs.XmlAttributeSchema).Value;
                        var tableType = ele.Attribute(Rs.XmlAttributeType).Value;
                        // The Script element holds the SQL that SaveTableData runs for each
                        // matching item.
                        string qSql = ele.Element(Rs.XmlElementScript).Value;

                        try
                        {
                            w.WriteStartElement(Rs.XmlElementlTable);
                            w.WriteAttributeString(Rs.XmlAttributeName, tableName);
                            w.WriteAttributeString(Rs.XmlAttributeType, tableSchema);

                            // The inner handler records scripted="false" and rethrows. The outer
                            // catch then reports the failure and continues with the next table
                            // instead of aborting the export.
                            try
                            {
                                this.SaveTableData(package, definition, tableType, tableName, qSql);
                                w.WriteAttributeString(Rs.XmlAttributeScripted, "true");
                            }
                            catch (Exception)
                            {
                                w.WriteAttributeString(Rs.XmlAttributeScripted, "false");
                                throw;
                            }

                            // The success event is raised only after SaveTableData has returned
                            // without error.
                            this.OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = tableName, Definition = definition, ItemType = "Table" });
                            w.WriteEndElement();
                        }
                        catch (Exception ex)
                        {
                            // The failure is reported as an item event, and the export goes on to
                            // the next listed table.
                            this.OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = tableName, Definition = definition, ItemType = "Table", Error = ex });
                        }
                    }

                    w.WriteEndElement();
                }

                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameDashboardTables, stream);
            }
        }

        private void ImportTables(DeploymentPackage package, DashboardImportDefinition definition)
        {
            var listDoc = GetTablesListFromXml();

            XDocument doc = null;
            // bool.TrueString is "True"; lowercasing it gives "true", which matches the scripted
            // value export writes and the flag text in the resource.
            string trueVal = bool.TrueString.ToLower();

            // When the index file is absent, import does nothing and raises no error.
            if (package.FileExists(Rs.FileNameDashboardTables))
            {
                using (var r = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameDashboardTables)))
                {
                    doc = XDocument.Load(r);
                }

                foreach(var ele in listDoc.Descendants(Rs.XmlElementlTable).OrderBy(el => { int ord = 0; int.TryParse(el.Attribute(Rs.XmlAttributeOrder).Value, out ord); return ord; }))
                {
                    var tableName = ele.Attribute(Rs.XmlAttributeName).Value;
                    var tableSchema = ele.Attribute(Rs.XmlAttributeSchema).Value;
                    var tableType = ele.Attribute(Rs.XmlAttributeType).Value;
                    // Only the exact text "true" marks a system data table.
                    var isSystemDataTable = ele.Attribute(Rs.XmlAttributeIsSystemDataTable).Value == trueVal;
                    Guid tableId = Guid.Empty;

                    if (isSystemDataTable)
                    {
                        // If the Guid does not parse, tableId stays Guid.Empty. It is used only
                        // for the refresh in ImportTableData.
                        GuidUtil.TryParse(ele.Attribute(Rs.XmlAttributeGuid).Value, out tableId);
                    }

                    // This is a deferred query over the KeyField child values, and it is re-read
                    // each time ImportTableData loops over it.
                    var keyFields = ele.Descendants("KeyField").Select(keyField => { return keyField.Value; });

                    // A table is imported only if the package index has an element with the same
                    // name and scripted="true". Tables that are missing or marked "false" are
                    // skipped without an event.
                    if (doc.Descendants(Rs.XmlElementlTable).FirstOrDefault(el => el.Attribute(Rs.XmlAttributeName).Value == tableName && el.Attribute(Rs.XmlAttributeScripted).Value == trueVal) != null)
                    {
                        var ds = new DbTableDataSourceDefinition();
                        ds.TableName = tableName;
                        ds.SchemaName = tableSchema;
                        // The data source targets the table by schema and name on the default
                        // connection.
                        ds.UseDefaultConnection = true;

                        // definition.Overwrite chooses between upserting every row and inserting
                        // only rows that do not already exist.
                        ImportTableData(package, ds, keyFields, tableType, definition.Overwrite, isSystemDataTable, tableId);
                    }
                }
            }
        }

        private XDocument GetTablesListFromXml()
        {
            XDocument doc = null;

            // The resource is loaded again on every call, by both ExportTables and ImportTables.
            using (var rs = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SelleZo.Sequence.Deployment.Dashboard.DashboardTables.xml"))
            using (var r = XmlReaderUtil.CreateSafeXmlReader(rs))
            {
                doc = XDocument.Load(r);
            }

            return doc;
        }

        /// <summary>
        /// Runs the table's script once for each definition item whose Type matches, and collects
        /// the rows into one table named tableName. It writes that table to the package and adds
        /// its row count to CountProcessedItems.
        /// </summary>
        private void SaveTableData(DeploymentPackage package, DashboardExportDefinition definition, string type, string tableName, string sqlScript)
        {

            DataSet result = new DataSet();
            DataSet itemData = null;

            // Retrieve information from DB
            DataProvider provider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
            var cmd = provider.CreateCommandByCommandType(CommandType.Text, sqlScript);
            // The command timeout comes from the configured database settings, as do the provider
            // and connection string.
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            //// Parameters
            cmd.AddInParameter("@id", DbType.Guid);

            foreach (var deployItem in definition.Items.Cast<DashboardDeploymentItem>().Where(it => it.Type == type))
            {
                cmd.Parameters["@id"].Value = deployItem.Id;
                itemData = provider.ExecuteDataSet(cmd);
                // Renaming the first result table to tableName makes Merge put every item's rows
                // into one table. For example, two items returning 3 rows each give 6 rows, since
                // tables without primary keys just append rows.
                itemData.Tables[0].TableName = tableName;
                result.Merge(itemData);
            }

            // If no item matched, result has no tables and no file is written. The index still
            // says scripted="true", so import finds no file for the table and skips it.
            if (result.Tables.Count > 0)
            {
                using (var stream = new MemoryStream())
                {
                    // The schema is written with the data so DataTable.ReadXml on import can
                    // rebuild the columns and their types.
                    result.Tables[0].WriteXml(stream, XmlWriteMode.WriteSchema);

                    stream.Flush();
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(tableName + ".xml", Rs.XmlElementTables, stream);

                    // Counts rows, not items: the 6-row example above adds 6.
                    this.CountProcessedItems += result.Tables[0].Rows.Count;
                }
            }
        }

        private void ImportTableData(DeploymentPackage package, DbTableDataSourceDefinition ds, IEnumerable<string> keyFields, string type, bool overwrite, bool isSystemDataTable, Guid tableId)
        {
            // Import expects the file at folder\name.xml. The path is built from the same
            // tables-folder value and table name that SaveTableData passes to AddFile.
            var filePath = string.Format("{0}\\{1}.xml", Rs.XmlElementTables, ds.TableName);

            // Fetched before the file check, but used only for the system-table refresh at the
            // end.
            var workflowDefinitionService = this.Service.Engine.GetService<SelleZo.Sequence.Runtime.IWorkflowDefinitionService>();

            if (package.FileExists(filePath))
            {
                using (var xml = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(filePath)))
                {
                    DataTable data = new DataTable(ds.TableName);
                    // The table is rebuilt from the schema and rows written by SaveTableData.
                    data.ReadXml(xml);

                    var dsParams = ds.CreateParametersDictionary();

                    IDictionary<string, object> dataFilter = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

                    var ex = (IDbTableDataSourceExecutor) ds.GetExecutor();
                    var processInfoTablesCount = 0;

                    // Key fields are removed from the value parameters, so they are used only as
                    // the row filter, never as values to write.
                    foreach (var key in keyFields)
                    {
                        dsParams.Remove(key);
                    }

                    foreach (DataRow r in data.Rows)
                    {
                        // The keys are copied to an array so the dictionary can be written while
                        // looping. Parameters with no matching column keep their initial value for
                        // every row.
                        foreach (var key in dsParams.Keys.ToArray())
                        {
                            if (data.Columns.Contains(key))
                            {
                                dsParams[key] = r[key];
                            }
                        }

                        foreach (var key in keyFields)
                        {
                            if (data.Columns.Contains(key))
                            {
                                // The same filter dictionary is reused for every row. Its keys are
                                // the same each time, so each row overwrites the previous row's
                                // values.
                                dataFilter[key] = r[key];
                            }
                        }

                        if (overwrite)
                        {
                            // With overwrite on, every row is counted, whether it was inserted or
                            // updated.
                            ex.ExecuteInsertOrUpdate(dsParams, dataFilter);
                            ++this.CountProcessedItems;
                            ++processInfoTablesCount;
                        }
                        else if (((IDbTableDataSourceExecutorEx)ex).ExecuteInsertIfNotExists(dsParams, dataFilter) < 1)
                        {
                            // A result below 1 means nothing was inserted because a matching row
                            // already exists. The skip event names the row by its key values, such
                            // as "(Id = 7)".
                            this.OnItemImportSkipped(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = string.Format("({0})", KeysToString(dataFilter)), ItemType = type, Definition = Definition });
                        }
                        else
                        {
                            ++this.CountProcessedItems;
                            ++processInfoTablesCount;
                        }
                    }

                    // The refresh runs only for system data tables where at least one row was
                    // written. If all 5 rows of a table were skipped, the count stays 0 and there
                    // is no refresh.
                    if (isSystemDataTable && processInfoTablesCount > 0)
                    {
                        workflowDefinitionService.DataManager.Refresh(tableId);
                    }
                }
            }
        }

        /// <summary>
        /// Joins each filter entry as "key = value" in the dictionary's enumeration order; a single
        /// key Id with value 7 gives "Id = 7".
        /// </summary>
        private string KeysToString(IDictionary<string, object> filter)
        {
            var sb = new System.Text.StringBuilder();

            foreach (var key in filter.Keys)
            {
                sb.AppendFormat("{0} = {1}", key, filter[key]);
            }

            return sb.ToString();
        }
    }
}
