// One of DeploymentService's import and export managers (the package readers look for //Workflow/Id and
// //WorkflowSpace/Id in WorkflowElements.xml). It follows the data stream version of this manager: the
// workflow is serialized with the deployment serializer under a WorkflowElements root, with the id of its
// workflow space, and read back and added (Import) or put in place of the stored one (RestoreFrom).
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// Moves one workflow between the system and a package file. Export serializes it, with its
    /// space id, under a workflow-elements root and counts every element the serializer reports.
    /// Import deserializes the one Workflow element and adds it, first deleting the stored workflow
    /// of the same id when the import type is RestoreFrom.
    /// </summary>
    internal sealed class WorkflowElementsDeploymentManager : DeploymentManager
    {
        internal WorkflowElementsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// The count comes from the serializer's per-element event rather than from this method, so
        /// the completion event reports how many elements were written. On failure it reports those
        /// written so far and rethrows.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;
            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                ExportWorkflowElements(package, definition);
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        /// <summary>
        /// A package without the workflow-elements file fails here, because ImportWorkflowElements
        /// throws; the completion event then carries the failure.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;
            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                ImportWorkflowElements(package, definition);
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
                throw;
            }
        }

        /// <summary>
        /// The handler is attached for this serializer's use only and is detached in finally,
        /// whether serialization succeeds or throws.
        /// </summary>
        private void ExportWorkflowElements(DeploymentPackage package, ExportDefinitions definition)
        {
            var serializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();
            serializer.WorkflowElementSerialized += WorkflowElementSerialized;

            try
            {
                Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);

                // A stored workflow loads its collections when they are first read, and the serializer
                // writes what the workflow holds: they are read here so that the package carries them.
                object[] loaded = { workflow.Activities, workflow.Links, workflow.Forms, workflow.Diagrams, workflow.Variables, workflow.ActivityGroups };

                // The workflow space and the Workflow element share the serializer's namespace.
                // ImportWorkflowElements and CreateDeploymentItemsList use that namespace to find
                // them again.
                XNamespace ns = SelleZo.Sequence.Serialization.XmlWorkflowElementSerializer.NamespaceURI;

                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        writer.WriteStartElement(Rs.XmlElementWorkflowElements);

                        // The workflow's space is named by its id, which the package readers look for.
                        if (workflow.Space != null)
                        {
                            // Written before the workflow, with its Id in "D" form (hyphenated, no
                            // braces) followed by its Name. A workflow without a space gets no
                            // such element.
                            writer.WriteStartElement("WorkflowSpace", ns.NamespaceName);
                            writer.WriteElementString("Id", ns.NamespaceName, workflow.Space.Id.ToString("D"));
                            writer.WriteElementString("Name", ns.NamespaceName, workflow.Space.Name);
                            writer.WriteEndElement();
                        }

                        // Reported before serializing, so listeners see the start even when
                        // serialization throws.
                        OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Serialization of workflow {0} has started.", workflow.Name) });
                        // The activities, links and forms are stored objects of their own; the package carries them.
                        serializer.Options.ExcludePersistedObjects = false;
                        // Each element the serializer writes raises WorkflowElementSerialized,
                        // which counts it and raises an exported event.
                        serializer.Serialize(writer, workflow);
                        writer.WriteEndElement();
                    }

                    stream.Flush();
                    // The writer was disposed above, which put its output in the stream. The
                    // rewind lets the package read the file from its start.
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameWorkflowElements, stream);
                }
            }
            finally
            {
                serializer.WorkflowElementSerialized -= WorkflowElementSerialized;
            }
        }

        /// <summary>
        /// Reads the package's workflow file, rebuilds the workflow and stores it through the
        /// design service. Only the workflow itself is counted; its elements raise imported events
        /// without being counted.
        /// </summary>
        private void ImportWorkflowElements(DeploymentPackage package, ImportDefinitions definition)
        {
            if (!package.FileExists(Rs.FileNameWorkflowElements))
                throw DeploymentThrowUtil.DeploymentException(string.Format("The file {0} is not found.", Rs.FileNameWorkflowElements));

            var serializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();
            serializer.WorkflowElementDeserialized += WorkflowElementDeserialized;

            try
            {
                XNamespace ns = SelleZo.Sequence.Serialization.XmlWorkflowElementSerializer.NamespaceURI;
                XDocument document;

                // The document is loaded in full, so the reader is closed before deserializing.
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    document = XDocument.Load(reader);
                }

                // Only the Workflow element directly under the root, in the serializer's
                // namespace, is read. The WorkflowSpace element written beside it is not used
                // here.
                XElement workflowElement = document.Root.Element(ns + "Workflow");

                if (workflowElement == null)
                    throw new DeploymentException(Rs.ExPackageDoesNotContainWorkflow);

                Workflow workflow;
                // The reader covers only the Workflow element's subtree, so the serializer never
                // sees the root or the space element.
                using (XmlReader reader = workflowElement.CreateReader())
                {
                    workflow = (Workflow)serializer.Deserialize(reader);
                }

                IWorkflowDesignService designService = Service.Engine.GetServiceWithCheck<IWorkflowDesignService>();
                Workflow existing;
                // The return value is not used. The out value is read instead, and it is null when
                // no workflow with this id is stored.
                Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().TryGetWorkflow(workflow.Id, out existing);

                // Only RestoreFrom with a stored workflow deletes it first, so the added workflow
                // takes its place under the same id. Every other case goes straight to
                // AddWorkflow.
                if (existing != null && definition.ImportType == ImportType.RestoreFrom)
                {
                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Updating of the workflow {0} has started.", workflow.Name) });
                    designService.DeleteWorkflow(existing);
                }
                else
                {
                    OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Adding of the workflow {0} has started.", workflow.Name) });
                }

                // Runs in both cases, after the deletion when there was one.
                designService.AddWorkflow(workflow);
                CountProcessedItems++;

                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("The workflow {0} was successfully imported.", workflow.Name) });
            }
            finally
            {
                serializer.WorkflowElementDeserialized -= WorkflowElementDeserialized;
            }
        }

        /// <summary>
        /// Writes a section named after the workflow-elements root, holding one Workflow item read
        /// from the package file with its type, id, name and Remove set to false. A missing file,
        /// or a file without a Workflow element, yields an empty section.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            writer.WriteStartElement(Rs.XmlElementSection);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementWorkflowElements);

            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                XNamespace ns = SelleZo.Sequence.Serialization.XmlWorkflowElementSerializer.NamespaceURI;
                XDocument document;
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    document = XDocument.Load(reader);
                }

                XElement workflowElement = document.Root.Element(ns + "Workflow");
                if (workflowElement != null)
                {
                    writer.WriteStartElement("Workflow");
                    writer.WriteAttributeString(Rs.XmlAttributeType, typeof(Workflow).Name);
                    // Id and Name are read as child elements of the Workflow element in the
                    // serializer's namespace.
                    writer.WriteAttributeString(Rs.XmlAttributeId, (string)workflowElement.Element(ns + "Id"));
                    writer.WriteAttributeString(Rs.XmlAttributeName, (string)workflowElement.Element(ns + "Name"));
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            // Copies the whole workflow file, root included, into the selection writer, default
            // attributes too.
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
            {
                writer.WriteNode(reader, true);
            }
        }

        /// <summary>
        /// Counts each serialized element. Definition here is the base manager's property, not the
        /// export's parameter.
        /// </summary>
        private void WorkflowElementSerialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            CountProcessedItems++;
            OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = e.WorkflowElementName, Definition = Definition, ItemType = e.WorkflowElement.GetType().Name });
        }

        /// <summary>
        /// Raises an imported event for each deserialized element without counting it; only
        /// ImportWorkflowElements counts, once for the workflow.
        /// </summary>
        private void WorkflowElementDeserialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = e.WorkflowElementName, Definition = Definition, ItemType = e.WorkflowElement.GetType().Name });
        }
    }
}
