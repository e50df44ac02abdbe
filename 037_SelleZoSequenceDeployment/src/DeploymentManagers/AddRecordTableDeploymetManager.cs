// One of DeploymentService's managers: it writes and reads the table scripts of the database objects manager
// beside it (033's table managers).
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// The tables that a workflow's add-record (data insert) steps write: exported as their table, trigger and index
    /// scripts, and created on import where the database lacks them.
    /// </summary>
    internal sealed class AddRecordTableDeploymetManager : DeploymentManager
    {
        internal AddRecordTableDeploymetManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// Writes one database-object element per target table of the workflow's add-record steps,
        /// under a single tables root in the package file. Each element holds the table's name, its
        /// schema and the scripts that DatabaseObjectsDeploymentManager.WriteTableScript emits, and
        /// the count rises once per table written.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                // Listeners get a started event with a zero count before any lookup, so a workflow
                // that fails to load still yields a started event and then a failed completion.
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });

                Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
                IEntityModelWorkspace workspace = Service.Engine.GetService<IEntityModelWorkspace>();
                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        writer.WriteStartElement(Rs.XmlElementTables);
                        // Steps whose target resolves to no database table give null and are
                        // dropped, as are tables that Util.CheckIfNonDeploymentSystemTable flags.
                        // A workflow with no add-record steps therefore yields an empty tables
                        // root.
                        foreach (DbTableDataSourceDefinition table in workflow.Activities.OfType<DataInsertActivity>().Select(step => TargetTable(step, workspace)).Where(t => t != null && !Util.CheckIfNonDeploymentSystemTable(t.TableName)))
                        {
                            writer.WriteStartElement(Rs.XmlElementDatabaseObject);
                            writer.WriteAttributeString(Rs.XmlAttributeName, table.TableName);
                            writer.WriteAttributeString(Rs.XmlAttributeSchema, table.SchemaName);
                            DatabaseObjectsDeploymentManager.WriteTableScript(writer, table);
                            writer.WriteEndElement();
                            CountProcessedItems++;
                        }
                        writer.WriteEndElement();
                    }

                    // The writer is disposed just above, so its buffered output is already in the
                    // stream. Without this rewind the package would get the stream positioned at
                    // its end.
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameAddRecordTables, stream);
                }

                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                // The completion event reports the tables written before the failure, and the
                // exception is then rethrown unchanged.
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        /// <summary>
        /// Reads the tables file back and creates each listed table the database does not yet hold.
        /// A package without the file imports nothing and still completes with a zero count.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });

                if (package.FileExists(Rs.FileNameAddRecordTables))
                {
                    XPathDocument document;
                    // The whole file is loaded into the XPathDocument so the reader can be
                    // disposed before the tables are walked.
                    using (XmlReader reader = package.GetFileStream(Rs.FileNameAddRecordTables).CreateSafeXmlReader())
                    {
                        document = new XPathDocument(reader);
                    }

                    // Selects the database-object elements directly under the tables root, which
                    // is the shape Export writes.
                    XPathNodeIterator tables = document.CreateNavigator().Select(string.Format("/{0}/{1}", Rs.XmlElementTables, Rs.XmlElementDatabaseObject));
                    while (tables.MoveNext())
                    {
                        // Only the name attribute is read for the existence check; the schema
                        // written on export plays no part in it.
                        var table = new DbTableDataSourceDefinition { TableName = tables.Current.GetAttribute(Rs.XmlAttributeName, string.Empty) };
                        // The table manager is disposed before the structure import runs.
                        using (DbTableManager manager = table.CreateTableManager())
                        {
                            // A table the database holds keeps its rows and structure.
                            if (manager.Exists())
                                continue;
                        }
                        // The iterator is passed positioned on the current element, so the
                        // structure import reads that table's scripts. No objects manager is
                        // passed.
                        DatabaseObjectsDeploymentManager.ImportDbObjectStructure(tables, DatabaseObjectsDeploymentManager.DatabaseObjectType.Table, null);
                        // Only tables actually created are counted; tables skipped because they
                        // exist are not.
                        CountProcessedItems++;
                    }
                }

                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        /// <summary>
        /// Writes nothing: this manager contributes no entries to the deployment items list, and
        /// SelectImportItems below likewise writes nothing.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
        }

        /// <summary>
        /// The table of the step's target query, found as the step finds it: a "ref:container/query" name in that
        /// container, any other name in the target activity's own data model.
        /// </summary>
        static DbTableDataSourceDefinition TargetTable(DataInsertActivity step, IEntityModelWorkspace workspace)
        {
            // The step's target must be an entity-bound activity and the step must have a query
            // name. Otherwise null is returned and the step contributes no table.
            var target = step.TargetActivity == null ? null : step.TargetActivity.Activity as IEntityBoundActivity;
            if (target == null || string.IsNullOrEmpty(step.TargetQueryName))
                return null;

            EntityModel model = target.DataModel.EntityModelFactory.GetModel(workspace);
            string name = step.TargetQueryName;
            // Names starting with "ref:" are split at the first slash, with the prefix kept:
            // "ref:Sales/Orders" looks up query "Orders" in container "ref:Sales". A plain name
            // such as "Orders" is looked up in the target's own model namespace.
            EntityQuery query = name.StartsWith("ref:")
                ? model.GetContainer((EntityNamespace)name.Substring(0, name.IndexOf('/'))).GetQuery(name.Substring(name.IndexOf('/') + 1))
                : model.GetContainer((EntityNamespace)target.DataModel.EntityModelNamespace).GetQuery(name);
            // The cast yields null when the query's underlying data source is not a database
            // table, and Export then filters it out.
            return query.DataSource.UnderlinedDataSource as DbTableDataSourceDefinition;
        }
    }
}
