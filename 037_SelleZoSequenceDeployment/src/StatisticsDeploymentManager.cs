/*
 * Moves a workflow's statistics definitions into and out of a deployment package. Export loads the
 * workflow's statistics rows through a data source definition that Init resolves, then stores them
 * in the package as XML with an embedded schema. Import reads that file back through
 * SelectImportItems, which honours the import definition's objects XML. It then runs, for each
 * row, an update stored procedure followed by a procedure that renames the stats table definition,
 * taking the old name from the target database's row with the same id. Export and Import reset
 * CountProcessedItems, raise a completion event with Success or Failure, and rethrow on failure.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment
{
    internal sealed class StatisticsDeploymentManager : DeploymentManager
    {
        #region Internal Variables

        /// <summary>
        /// Set only in Init; GetWorkflowStatisticsTable dereferences it, so Init has to run before
        /// any export or import.
        /// </summary>
        private DbSystemTableDataSourceDefinition statisticsDataSource;

        #endregion

        #region Constructors

        internal StatisticsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        #endregion

        #region Private Methods

        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Reset so the completion event reports only this run; ExportStatistics sets it to the
            // row count before writing the file, so a later failure still reports that count.
            CountProcessedItems = 0;
            try
            {
                ExportStatistics(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            }
            catch (Exception e)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = e
                });

                // Rethrown after the failure event so callers see both the event and the
                // exception.
                throw;
            }
        }


        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Per-row errors are caught inside ImportStatistics, so this count ends up holding
            // only rows whose update and rename both succeeded.
            CountProcessedItems = 0;
            try
            {
                ImportStatistics(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            }
            catch (Exception e)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = e
                });

                // Only errors outside the row loop reach here, such as reading the package file,
                // parsing its XML or creating the provider.
                throw;
            }
        }

        /// <summary>
        /// Writes one section holding a single object that stands for all statistics, so the whole
        /// set is selected or skipped as one unit, with priority 100 and no removal.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            writer.WriteStartElement(Rs.XmlElementSection);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementStatistics);

            //Statistics as object
            writer.WriteStartElement(Rs.XmlElementObject);
            writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementStatistics);
            writer.WriteAttributeString(Rs.XmlAttributeId, Rs.XmlElementStatistics);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementStatistics);
            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
            writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        
        private void ImportStatistics(DeploymentPackage package, ImportDefinitions definition)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The writer is disposed before the stream is rewound, so all buffered XML has
                // reached the stream before it is read back.
                using (XmlWriter writer = XmlWriter.Create(memoryStream))
                {
                    this.SelectImportItems(writer, package, definition);
                }
                memoryStream.Flush();
                memoryStream.Seek(0, SeekOrigin.Begin);

                if (memoryStream.Length > 0)
                {
                    using (XmlReader dpReader = XmlReaderUtil.CreateSafeXmlReader(memoryStream))
                    {
                        DataTable statisticsTable = new DataTable();
                        // Snapshot of the target's current rows for this workflow, taken before
                        // any update; every rename lookup uses it, so names changed during this
                        // import are not seen.
                        DataTable targetStatistics = GetWorkflowStatisticsTable(definition.WorkflowId);

                        // Export wrote the schema with the data, so this rebuilds typed columns
                        // and the Field<Guid> and Field<byte> reads below match; a type mismatch
                        // throws inside the row try block.
                        statisticsTable.ReadXml(dpReader);

                        EnumerableRowCollection<DataRow> statisticsQuery = statisticsTable.AsEnumerable();

                        EnumerableRowCollection<DataRow> targetStatisticsQuery = targetStatistics.AsEnumerable();


                        if (statisticsQuery.Count() > 0)
                        {
                            // One provider and one pair of commands serve every row; only the
                            // parameter values are overwritten on each pass.
                            DataProvider provider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);

                            DbCommand cmd = provider.CreateCommandByCommandType(CommandType.StoredProcedure, "SPUpdateTemplateStats");
                            DbCommand renameCmd = provider.CreateCommandByCommandType(CommandType.StoredProcedure, "SPUpdateStatsTableDefinition");

                            DbParameter fldGuid = provider.CreateInParameter("Id", DbType.Guid);
                            DbParameter fldTWfGuid = provider.CreateInParameter("TWfId", DbType.Guid);
                            DbParameter fldName = provider.CreateInParameter("Statsname", DbType.String);
                            DbParameter fldDescription = provider.CreateInParameter("StatsDesc", DbType.String);
                            DbParameter fldExpression = provider.CreateInParameter("StatsExp", DbType.String);
                            DbParameter fldHistoryInterval = provider.CreateInParameter("StatsHistoryInterncal", DbType.Byte);
                            DbParameter fldOldName = provider.CreateInParameter("OldStatsName", DbType.String);
                            DbParameter fldRenameTWfGuid = provider.CreateInParameter("TWfId", DbType.Guid);
                            DbParameter fldRenameName = provider.CreateInParameter("Statsname", DbType.String);

                            cmd.Parameters.Add(fldGuid);
                            cmd.Parameters.Add(fldTWfGuid);
                            cmd.Parameters.Add(fldName);
                            cmd.Parameters.Add(fldDescription);
                            cmd.Parameters.Add(fldExpression);
                            cmd.Parameters.Add(fldHistoryInterval);

                            // The rename command has its own workflow id and name parameter objects,
                            // which take the same values set per row for the update command.
                            renameCmd.Parameters.Add(fldRenameTWfGuid);
                            renameCmd.Parameters.Add(fldRenameName);
                            renameCmd.Parameters.Add(fldOldName);

                            foreach (DataRow statistics in statisticsQuery)
                            {
                                try
                                {
                                    fldGuid.Value = statistics.Field<Guid>("fldGuid");
                                    fldTWfGuid.Value = statistics.Field<Guid>("fldTWfGuid");
                                    fldName.Value = statistics.Field<string>("fldName");
                                    fldRenameTWfGuid.Value = fldTWfGuid.Value;
                                    fldRenameName.Value = fldName.Value;
                                    // For an id not yet in the target the old name equals the
                                    // incoming name, so the rename call gets identical old and new
                                    // names.
                                    fldOldName.Value = statistics.Field<string>("fldName");
                                    fldDescription.Value = statistics.Field<string>("fldDescription");
                                    fldExpression.Value = statistics.Field<string>("fldExpression");
                                    fldHistoryInterval.Value = statistics.Field<byte>("fldHistoryInterval");

                                    // For an existing id the old name becomes the target's current
                                    // name: target row "Orders", package row "OrderCount" gives a
                                    // rename from "Orders" to "OrderCount".
                                    if (targetStatisticsQuery.Where(r => r.Field<Guid>("fldGuid") == statistics.Field<Guid>("fldGuid")).Count() > 0)
                                    {
                                        //If exists a statistics with the same id I need to rename the historic table
                                        fldOldName.Value = targetStatisticsQuery.Where(r => r.Field<Guid>("fldGuid") == statistics.Field<Guid>("fldGuid")).
                                             Select(n => n.Field<string>("fldName")).First();


                                    }

                                    // Update runs before the rename; if either throws, the row is
                                    // reported as failed and the loop moves on to the next row.
                                    provider.ExecuteNonQuery(cmd);

                                    //try rename the historic data table
                                    provider.ExecuteNonQuery(renameCmd);

                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        ItemName = statistics.Field<string>("fldName"),
                                        Definition = definition,
                                        ItemType = "Statistics",
                                    });

                                    // Counted only after both procedures and the success event
                                    // have completed.
                                    CountProcessedItems++;
                                }
                                catch (Exception e)
                                {
                                    // Failure is reported per item and swallowed, so one bad row
                                    // does not stop the remaining rows or fail the whole import.
                                    OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                                    {
                                        ItemName = statistics.Field<string>("fldName"),
                                        Definition = definition,
                                        ItemType = "Statistics",
                                        Error = e
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ExportStatistics(DeploymentPackage package, ExportDefinitions definition)
        {
            DataTable statisticsExport = GetWorkflowStatisticsTable(definition.WorkflowId);
            // Every exported row counts as processed; no per-item events are raised on export.
            CountProcessedItems = statisticsExport.Rows.Count;
            using (MemoryStream statisticsFile = new MemoryStream())
            {
                // WriteSchema embeds column types so that ReadXml on import restores Guid, string
                // and byte columns.
                statisticsExport.WriteXml(statisticsFile, XmlWriteMode.WriteSchema);
                statisticsFile.Flush();
                // Rewound so the package reads the serialized table from its beginning.
                statisticsFile.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameStatistics, statisticsFile);
            }
        }

        private DataTable GetWorkflowStatisticsTable(Guid workflowId)
        {
            // If the executor is not a table executor, no query runs and an empty table comes
            // back, which exports as a file with no rows.
            IDbTableDataSourceExecutor executor = statisticsDataSource.GetExecutor() as IDbTableDataSourceExecutor;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            DataTable table = new DataTable("Statistics Table");

            if (executor != null)
            {
                // Restricts the loaded rows to the given workflow through the fldTWfGuid
                // parameter.
                parameters.Add("fldTWfGuid", workflowId);
                executor.LoadDataTable(table, parameters);
            }

            return table;
        }

        protected override void Init()
        {
            base.Init();
            // The definition is looked up by a fixed id through the workflow definition service's
            // data manager; the cast throws if it is of another type.
            statisticsDataSource = (DbSystemTableDataSourceDefinition)Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager
                .GetDataSourceDefinition(new Guid("DB8A94B3-0FB0-480d-88BA-50C03331EC72"));
        }

        /// <summary>
        /// Selects the import deployment items and writes them to an XmlWriter. Called during import.
        /// </summary>
        /// <param name="writer">Write stream.</param>
        /// <param name="package">Package for items lookup.</param>
        /// <param name="definition">Import definitions.</param>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);


            XmlDocument statisticsDocument = null;

            // Without the statistics file the deployment exception helper is called and the
            // document stays null.
            if (package.FileExists(Rs.FileNameStatistics))
            {
                statisticsDocument = new XmlDocument();
                using (XmlReader dpReader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameStatistics)))
                {
                    statisticsDocument.Load(dpReader);
                }
            }
            else
            {
                DeploymentThrowUtil.DeploymentException(string.Format("The file {0} is not found", Rs.FileNameStatistics));
            }

            //If the import xml is empty then import all file without query
            if (!string.IsNullOrEmpty(definition.ObjectsXml) && statisticsDocument != null)
            {
                // The objects XML is parsed into an XPathDocument so GetItemsToImport can look for
                // entries of the statistics type.
                var statisticsNavigator = statisticsDocument.CreateNavigator();
                XPathDocument doc;
                using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                {
                    doc = new XPathDocument(xmlReader);
                }
                // The whole statistics document is written only when at least one statistics entry
                // is selected; otherwise the writer gets nothing and no rows are imported.
                if (GetItemsToImport(doc, Rs.XmlElementStatistics).Count > 0)
                {
                    statisticsDocument.WriteTo(writer);
                }
            }
            else
            {
                // With no objects XML every statistics row in the file is passed on for import.
                statisticsDocument.WriteTo(writer);
            }
        }

        #endregion
    }
}
