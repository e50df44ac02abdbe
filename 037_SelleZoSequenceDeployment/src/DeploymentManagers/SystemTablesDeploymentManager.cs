// One of DeploymentService's managers, also run by the failed-import rollback. Its package layout is the one its
// validators read (SystemTables.xml listing each table, SystemTables\<table>.xml holding its rows).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// Packages the rows of the engine's system tables (connections, credentials, consumers, listeners and the
    /// others its system data sources list, less those on the non-deployment list) and writes them back on import
    /// through the tables' own executors, keyed by each table's key fields.
    /// </summary>
    internal sealed class SystemTablesDeploymentManager : DeploymentManager
    {
        internal SystemTablesDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// The second pass, run after the workflow elements are imported.
        /// </summary>
        internal SystemTablesDeploymentManager(DeploymentService service, bool afterWorkflowElements)
            : base(service)
        {
            AfterWorkflowElements = afterWorkflowElements;
        }

        /// <summary>
        /// The second pass writes the tables whose rows name a workflow (a workflow id column); the first pass the
        /// others.
        /// </summary>
        internal bool AfterWorkflowElements { get; private set; }

        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                CountProcessedItems = ExportSystemTables(Service.Engine, package);
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                CountProcessedItems = ImportSystemTables(Service.Engine, package, SelectedTables(package, definition.ObjectsXml),
                    table => table.Columns.Contains(DbSystemTableDataSourceDefinition.FieldWorkflowId) == AfterWorkflowElements);
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            WriteDeploymentItemsList(writer, package);
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            writer.WriteStartElement(Rs.XmlElementSystemTables);
            foreach (string table in SelectedTables(package, definition.ObjectsXml))
            {
                writer.WriteStartElement(Rs.XmlElementlTable);
                writer.WriteAttributeString(Rs.XmlAttributeName, table);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Undoes what an import wrote to the system tables: the database's writes are undone with the import's
        /// transaction, so the data manager drops what it holds of each packaged table and reads it again.
        /// </summary>
        internal void RollbackSystemTables(DeploymentPackage package, ImportDefinitions definition)
        {
            if (package == null)
                return;

            SystemDataManager dataManager = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager;
            foreach (string table in PackagedTables(package))
            {
                DbPredefinedDataSourceDefinition source = FindTable(dataManager, table);
                if (source != null)
                    dataManager.Refresh(source.Id);
            }
        }

        #region The package's system tables

        /// <summary>
        /// Writes each system table that the engine's data manager caches and that is not on the non-deployment
        /// list: SystemTables.xml lists them, SystemTables\&lt;table&gt;.xml holds each one's rows with their schema.
        /// Returns the number of rows written.
        /// </summary>
        internal static int ExportSystemTables(IWorkflowEngine engine, DeploymentPackage package)
        {
            SystemDataManager dataManager = engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager;
            int count = 0;

            using (MemoryStream listStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(listStream))
                {
                    writer.WriteStartElement(Rs.XmlElementSystemTables);
                    foreach (DbPredefinedDataSourceDefinition source in dataManager.DataSourceDefinitions.Where(d => d.SupportsCaching && !Util.CheckIfNonDeploymentSystemTable(d.TableName)).ToList())
                    {
                        DataTable table;
                        dataManager.GetDataTable(source.Id, out table);
                        if (table == null)
                            continue;

                        writer.WriteStartElement(Rs.XmlElementlTable);
                        writer.WriteAttributeString(Rs.XmlAttributeName, source.TableName);
                        writer.WriteAttributeString(Rs.XmlAttributeScripted, bool.TrueString.ToLower());
                        writer.WriteEndElement();

                        using (MemoryStream stream = new MemoryStream())
                        {
                            // A table of its own (not the cached set's), written with its schema so that the
                            // validators and the import read the columns' types back.
                            table.DefaultView.ToTable(source.TableName).WriteXml(stream, XmlWriteMode.WriteSchema);
                            stream.Seek(0, SeekOrigin.Begin);
                            package.AddFile(TableFileName(source.TableName), stream);
                        }
                        count += table.Rows.Count;
                    }
                    writer.WriteEndElement();
                }

                listStream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameSystemTables, listStream);
            }

            return count;
        }

        /// <summary>
        /// Writes the rows of the given packaged tables that the filter takes into the engine's tables of the same
        /// names: a row whose key is there is updated, any other is added. Returns the number of rows written.
        /// </summary>
        internal static int ImportSystemTables(IWorkflowEngine engine, DeploymentPackage package, IEnumerable<string> tables, Func<DataTable, bool> filter)
        {
            SystemDataManager dataManager = engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager;
            int count = 0;

            foreach (string name in tables)
            {
                DbPredefinedDataSourceDefinition source = FindTable(dataManager, name);
                if (source == null || !package.FileExists(TableFileName(name)))
                    continue;

                DataTable rows = new DataTable(name);
                using (XmlReader reader = package.GetFileStream(TableFileName(name)).CreateSafeXmlReader())
                {
                    rows.ReadXml(reader);
                }
                if (!filter(rows))
                    continue;

                var executor = (IDbTableDataSourceExecutor)source.GetExecutor();
                foreach (DataRow row in rows.Rows)
                {
                    // As the jobs step writes its table: the key fields only as the row's identity.
                    var values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                    var identities = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                    foreach (DataColumn column in rows.Columns)
                    {
                        (source.KeyFields.Contains(column.ColumnName, StringComparer.InvariantCultureIgnoreCase) ? identities : values)[column.ColumnName] = row[column];
                    }
                    executor.ExecuteInsertOrUpdate(values, identities);
                    count++;
                }
                dataManager.Refresh(source.Id);
            }

            return count;
        }

        /// <summary>
        /// One section of the import's objects list, an object for each packaged table.
        /// </summary>
        internal static void WriteDeploymentItemsList(XmlWriter writer, DeploymentPackage package)
        {
            List<string> tables = PackagedTables(package).ToList();
            if (tables.Count == 0)
                return;

            writer.WriteStartElement(Rs.XmlElementSection);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementSystemTables);
            foreach (string table in tables)
            {
                writer.WriteStartElement(Rs.XmlElementObject);
                writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementSystemTables);
                writer.WriteAttributeString(Rs.XmlAttributeId, table);
                writer.WriteAttributeString(Rs.XmlAttributeName, table);
                writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The packaged tables, or with an objects list those of them that it selects.
        /// </summary>
        internal static IEnumerable<string> SelectedTables(DeploymentPackage package, string objectsXml)
        {
            IEnumerable<string> tables = PackagedTables(package);
            if (string.IsNullOrEmpty(objectsXml))
                return tables;

            XPathDocument objects;
            using (XmlReader reader = new StringReader(objectsXml).CreateSafeXmlReader())
            {
                objects = new XPathDocument(reader);
            }
            var selected = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            XPathNodeIterator nodes = objects.CreateNavigator().Select(string.Format("/{0}/{1}[@{2} = '{3}']//*[@{4} = '{5}']",
                Rs.XmlElementObjectsList, Rs.XmlElementSection, Rs.XmlAttributeName, Rs.XmlElementSystemTables, Rs.XmlAttributeRemove, bool.FalseString));
            while (nodes.MoveNext())
            {
                selected.Add(nodes.Current.GetAttribute(Rs.XmlAttributeName, string.Empty));
            }
            return tables.Where(selected.Contains);
        }

        static IEnumerable<string> PackagedTables(DeploymentPackage package)
        {
            if (!package.FileExists(Rs.FileNameSystemTables))
                return Enumerable.Empty<string>();

            using (XmlReader reader = package.GetFileStream(Rs.FileNameSystemTables).CreateSafeXmlReader())
            {
                return XDocument.Load(reader).Root.Elements(Rs.XmlElementlTable)
                    .Where(table => (string)table.Attribute(Rs.XmlAttributeScripted) == bool.TrueString.ToLower())
                    .Select(table => (string)table.Attribute(Rs.XmlAttributeName)).ToList();
            }
        }

        static DbPredefinedDataSourceDefinition FindTable(SystemDataManager dataManager, string tableName)
        {
            return dataManager.DataSourceDefinitions.FirstOrDefault(d => d.SupportsCaching && string.Equals(d.TableName, tableName, StringComparison.OrdinalIgnoreCase));
        }

        static string TableFileName(string tableName)
        {
            return string.Format("{0}\\{1}.xml", Rs.XmlElementSystemTables, tableName);
        }

        #endregion
    }
}
