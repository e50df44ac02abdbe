// One of DeploymentService's managers: it shares the object lookup and structure import of the data stream
// service's manager of the same step.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Analytics.DeploymentManagers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// Exports the database objects that a workflow's steps name (the property their DeploymentActions' database
    /// object field names), with the objects they depend on, as the system database scripts them; imports them back
    /// through the database-objects manager of the default connection.
    /// </summary>
    internal sealed class DatabaseObjectsWithDependenciesDeploymentManager : DeploymentManager
    {
        internal DatabaseObjectsWithDependenciesDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// Collects the database objects named by the workflow's steps, scripts them with their
        /// dependencies through the service into one package file, and counts the distinct objects.
        /// The definition is guarded here as well as the package, because the workflow id is read
        /// from it.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);
            CountProcessedItems = 0;

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });

                Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
                // Only steps that name a database object need the database's list of its objects.
                List<WorkflowElement> bound = workflow.Activities.Cast<WorkflowElement>()
                    .Where(element => ((DeploymentActionsAttribute[])element.GetType().GetCustomAttributes(typeof(DeploymentActionsAttribute), true)).Any(a => !string.IsNullOrEmpty(a.DatabaseObjectField)))
                    .ToList();
                // Stays empty when no step names a database object, and in that case the system's
                // object list is never fetched.
                var dbObjects = new List<DatabaseObject>();
                if (bound.Count > 0)
                {
                    // The database's object list is fetched once and shared by every bound step's
                    // lookup.
                    EnumerableRowCollection<DataRow> allDbObjects = DatabaseObjectsWithDependenciesDataStreamDeploymentManager.GetDatabaseObjectsList().AsEnumerable();
                    foreach (WorkflowElement element in bound)
                    {
                        // Each call appends the step's objects to dbObjects, so two steps naming
                        // the same object add it twice. The scripting call and the count both take
                        // Distinct.
                        DatabaseObjectsWithDependenciesDataStreamDeploymentManager.GetWorkflowElementDbObjects(element, element.GetType(), dbObjects, allDbObjects);
                    }
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        writer.WriteStartElement(Rs.XmlElementDatabaseObjects);
                        // With no objects the root element is still written, empty. Import then
                        // finds the file but zero nodes, and opens no objects manager.
                        if (dbObjects.Count > 0)
                        {
                            ((IDeploymentServiceInternal)Service).ScriptDatabaseObjectsWithDependencies(writer, dbObjects.Distinct(), new Dictionary<string, object>());
                        }
                        writer.WriteEndElement();
                    }

                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameDatabaseObjects, stream);
                }
                // The count is set only after the file is added, so a failure earlier reports
                // zero. For objects A, B and A collected, the count is 2.
                CountProcessedItems = dbObjects.Distinct().Count();

                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                // On failure the completion event carries the count reached so far, and the
                // exception is rethrown.
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        /// <summary>
        /// Recreates each scripted object in the package through one objects manager on the default
        /// connection, raising importing and imported events around each object. A missing file or
        /// an empty root imports nothing.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);
            CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });

                if (package.FileExists(Rs.FileNameDatabaseObjects))
                {
                    XPathDocument document;
                    using (XmlReader reader = package.GetFileStream(Rs.FileNameDatabaseObjects).CreateSafeXmlReader())
                    {
                        document = new XPathDocument(reader);
                    }

                    XPathNodeIterator nodes = document.CreateNavigator().Select(string.Format("/{0}/{1}", Rs.XmlElementDatabaseObjects, Rs.XmlElementDatabaseObject));
                    // The manager, and with it the default connection, is created only when there
                    // is at least one object to import. It is disposed after the last object.
                    if (nodes.Count > 0)
                    {
                        using (DatabaseObjectsManager manager = DbExtensions.CreateDataObjectManager(DbConnectionDefinition.GetDefaultConnection()))
                        {
                            while (nodes.MoveNext())
                            {
                                string name = nodes.Current.GetAttribute(Rs.XmlAttributeName, string.Empty);
                                // The type attribute must name a DatabaseObjectType member. Any
                                // other text makes Enum.Parse throw, which ends the import with a
                                // failure event after the objects already imported.
                                var type = (DatabaseObjectType)Enum.Parse(typeof(DatabaseObjectType), nodes.Current.GetAttribute(Rs.XmlAttributeType, string.Empty));
                                OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = name, Definition = definition, ItemType = type.ToString() });
                                // The iterator is passed on the current element, so the shared
                                // import reads this object's structure through the open manager.
                                DatabaseObjectsWithDependenciesDataStreamDeploymentManager.ImportDbObjectStructure(nodes, type, manager);
                                // Raised only after the structure import returns, so an object
                                // whose import throws gets an importing event but no imported one.
                                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = name, Definition = definition, ItemType = type.ToString() });
                                CountProcessedItems++;
                            }
                        }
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

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
        }
    }
}
