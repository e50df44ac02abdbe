/*
 * Moves one data stream between the engine and a deployment package through a single workflow
 * elements XML file. Export writes a root element holding the stream's id followed by the
 * serialized stream. Import reads that id back, deserializes the stream element, and adds it or
 * replaces the existing stream depending on the import type. CreateDeploymentItemsList turns the
 * same file into a nested tree of listable items, and SelectImportItems copies the whole file out
 * unchanged. Serializer events are forwarded as per-item progress events, and deserialized
 * elements get the current user stamped as creator and updater.
 */
namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
    #region Imports

    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Deployment.Serialization;
    using SelleZo.Sequence.DataStreams.Runtime;
    using SelleZo.Sequence.Deployment.Utility;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Serialization;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.DataStreams;
    using System.Linq;

    #endregion

    internal sealed class WorkflowElementsDataStreamDeploymentManager : DeploymentManager
    {
        /// <summary>
        /// Written as the priority attribute of every item in the items list, so all entries share
        /// the same value.
        /// </summary>
        private static readonly string priority = "0";
        /// <summary>
        /// Set from the package at the start of each Export and Import run.
        /// </summary>
        private ProductVersion packageProductVersion = ProductVersion.Empty;

        internal WorkflowElementsDataStreamDeploymentManager(DataStreamDeploymentService service)
           : base(service)
        {
        }

        /// <summary>
        /// Wraps the real work in started and completed events. On failure, the completed event
        /// carries Failure and the exception, and the exception is rethrown so the caller still
        /// sees it.
        /// </summary>
        internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Reset before the started event so each run's counts begin at zero.
            CountProcessedItems = 0;
            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                packageProductVersion = package.ProductVersion;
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
        /// Follows the same sequence as Export: started event, import, then completed event, with a
        /// failure reported as Failure and rethrown.
        /// </summary>
        internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;
            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
                packageProductVersion = package.ProductVersion;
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
        /// Serializes the stream named by definition.DataStreamId into an in-memory XML document
        /// and adds it to the package as the workflow elements file. The id element is written
        /// before the serialized stream, so Import can read the id straight from the root without
        /// deserializing first.
        /// </summary>
        private void ExportWorkflowElements(DeploymentPackage package, DataStreamExportDefinition definition)
        {
            SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer serializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();

            // Attached here and detached in the finally block, so the handlers are removed even
            // when serialization throws.
            serializer.WorkflowElementSerialized += WorkflowElementSerialized;
            serializer.WorkflowElementSerializationError += WorkflowElementSerializationError;

            try
            {
                // The stream to write is fetched by the definition's id; its Name appears in every
                // progress message below.
                DataStream dataStreamToBackup = Service.Engine.GetServiceWithCheck<IDataStreamDefinitionService>().GetDataStream(definition.DataStreamId);

                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        writer.WriteStartElement(Rs.XmlElementWorkflowElements);
                        OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Serialization of the id of dashboard suite {0} has started.", dataStreamToBackup.Name) });
                        writer.WriteStartElement(Rs.XmlElementDataStreamId);
                        // Format D is the hyphenated form without braces, which Import parses back
                        // with the Guid constructor.
                        writer.WriteString(dataStreamToBackup.Id.ToString("D"));
                        writer.WriteEndElement();
                        OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Serialization of the id of dashboard suite {0} was successfully completed.", dataStreamToBackup.Name) });
                        OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Serialization of dashboard suite {0} has started.", dataStreamToBackup.Name) });
                        // Set to false so persisted objects are written into the package along
                        // with the stream.
                        serializer.Options.ExcludePersistedObjects = false;
                        serializer.Serialize(writer, dataStreamToBackup);
                        OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Serialization of dashboard suite {0} was successfully completed.", dataStreamToBackup.Name) });
                        writer.WriteEndElement();
                    }

                    // The writer's using block has already closed, so its buffered output,
                    // including the closing root tag, is in the stream. Rewinding makes AddFile
                    // read the file from its first byte.
                    stream.Flush();
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameWorkflowElements, stream);
                }
            }
            finally
            {
                serializer.WorkflowElementSerialized -= WorkflowElementSerialized;
                serializer.WorkflowElementSerializationError -= WorkflowElementSerializationError;
            }
        }

        /// <summary>
        /// Copies the whole workflow elements file to the writer with no filtering; the definition
        /// is only checked for null.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            XmlDocument document = null;
            if (package.FileExists(Rs.FileNameWorkflowElements))
            {
                document = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    document.Load(reader);
                }
            }
            else
            {
                // A missing file is reported through DeploymentThrowUtil, and the document is
                // never loaded.
                DeploymentThrowUtil.DeploymentException(string.Format("The file {0} is not found.", Rs.FileNameWorkflowElements));
            }

            document.WriteTo(writer);
        }

        /// <summary>
        /// Adds a workflow elements section to the items list. When the file is present, its
        /// DataStream element in the serializer's namespace becomes the root of a nested item tree;
        /// when the file is absent, the section is written empty.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
        {
            try
            {
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementWorkflowElements);
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XNamespace ns = (XNamespace)SelleZo.Sequence.Serialization.XmlWorkflowElementSerializer.NamespaceURI;
                    XDocument document = null;
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        document = XDocument.Load(reader);
                    }
                    XElement workflowElements = document.Root.Element(ns + "DataStream");
                    WriteWorkflowElement(writer, workflowElements, ns, importType);
                }
                writer.WriteEndElement();

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes one item for an element whose type attribute names a selectable WorkflowElement
        /// type, then recurses into its child elements so their items nest inside it. An element
        /// that fails this test is skipped along with its whole subtree, because recursion happens
        /// only inside the check.
        /// </summary>
        private void WriteWorkflowElement(XmlWriter writer, XElement workflowElementsNode, XNamespace ns, DataStreamImportType importType)
        {
            XAttribute typeAttribute = workflowElementsNode.Attribute(Rs.XmlAttributeType);
            if (typeAttribute != null)
            {
                // Type.GetType returns null for a name it cannot resolve, and the element is then
                // skipped.
                Type type = System.Type.GetType(typeAttribute.Value);
                if (type != null &&
                typeof(WorkflowElement).IsAssignableFrom(type) &&
                ShowInItemsList(type))
                {
                    string typeName = string.Empty;
                    string workflowElementName = string.Empty;

                    // The DeploymentName from the type's DeploymentActionsAttribute is used when
                    // present; otherwise the short CLR type name is shown.
                    if(!TryGetElementTypeName(type, out typeName))
                    {
                        typeName = type.Name;
                    }

                    XElement nameElement = workflowElementsNode.Element(ns + "Name");
                    XElement titleElement = workflowElementsNode.Element(ns + "Title");
                    XElement idElement = workflowElementsNode.Element(ns + "Id");

                    // Name is preferred and Title is the fallback; an element with neither is
                    // listed with an empty name.
                    if (nameElement != null)
                    {
                        workflowElementName = nameElement.Value;
                    }
                    else if (titleElement != null)
                    {
                        workflowElementName = titleElement.Value;
                    }

                    writer.WriteStartElement(workflowElementsNode.Name.LocalName);
                    writer.WriteAttributeString(Rs.XmlAttributeType, typeName);
                    // Each listed element must carry an Id child; without one this line throws.
                    writer.WriteAttributeString(Rs.XmlAttributeId, idElement.Value);
                    writer.WriteAttributeString(Rs.XmlAttributeName, workflowElementName);
                    writer.WriteAttributeString(Rs.XmlAttributePriority, priority);
                    // bool.FalseString is already a string, so the attribute value written is
                    // False.
                    writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString.ToString());
                    // For Import, DataStream items get canBeSelected set to False; for RestoreFrom
                    // no such attribute is written.
                    if(typeof(DataStream).IsAssignableFrom(type) && importType == DataStreamImportType.Import)
                    {
                        writer.WriteAttributeString("canBeSelected", bool.FalseString);
                    }
                    foreach (XElement childNode in workflowElementsNode.Elements())
                    {
                        WriteWorkflowElement(writer, childNode, ns, importType);
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Scans DeploymentActionsAttribute instances, inherited ones included, and returns the
        /// first non-empty DeploymentName. When it returns false, name stays empty.
        /// </summary>
        private bool TryGetElementTypeName(Type type, out string name)
        {
            name = string.Empty;

            if(typeof(WorkflowElement).IsAssignableFrom(type))
            {
                foreach (object attribute in type.GetCustomAttributes(typeof(DeploymentActionsAttribute), true))
                {
                    DeploymentActionsAttribute deploymentActionAttribute = attribute as DeploymentActionsAttribute;
                    if (deploymentActionAttribute != null && !string.IsNullOrEmpty(deploymentActionAttribute.DeploymentName))
                    {
                        name = deploymentActionAttribute.DeploymentName;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when any DeploymentActionsAttribute on the type, inherited ones included,
        /// has CanBeSelectedForImport set. Types without such an attribute never appear in the
        /// items list.
        /// </summary>
        private bool ShowInItemsList(Type type)
        {
            if(typeof(WorkflowElement).IsAssignableFrom(type))
            {
                foreach (object attribute in type.GetCustomAttributes(typeof(DeploymentActionsAttribute), true))
                {
                    DeploymentActionsAttribute deploymentActionAttribute = attribute as DeploymentActionsAttribute;

                    if (deploymentActionAttribute != null &&
                         deploymentActionAttribute.CanBeSelectedForImport)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the id written by Export, looks up a stream with that id, deserializes the
        /// package's stream and acts by import type. Import adds the stream only when no stream
        /// with that id exists. RestoreFrom deletes the existing stream and adds the deserialized
        /// one only when that stream exists. Other combinations leave the engine unchanged, though
        /// the imported id is still recorded. When the file is absent, the method returns without
        /// doing anything.
        /// </summary>
        private void ImportWorkflowElements(DeploymentPackage package, DataStreamImportDefinition definition)
        {
            SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer serializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();

            try
            {
                serializer.WorkflowElementDeserialized += WorkflowElementDeserialized;
                serializer.WorkflowElementDeserializationError += WorkflowElementDeserializationError;
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XDocument document = null; 

                   XNamespace ns = (XNamespace)"http://galvirix.com/sequence/2008/03/metadata";

                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        document = XDocument.Load(reader);
                    }

                    IDataStreamDefinitionService definitionService = Service.Engine.GetServiceWithCheck<IDataStreamDefinitionService>();
                    IDataStreamDesignService designService = Service.Engine.GetServiceWithCheck<IDataStreamDesignService>();

                    var dataStreamIdElement = document.Root.Element(Rs.XmlElementDataStreamId);

                    // The Guid constructor throws on text that is not a Guid, which fails the
                    // whole import.
                    Guid dataStreamId = new Guid(dataStreamIdElement.Value);

                    DataStream dataStreamToImport;
                    definitionService.TryGetDataStream(dataStreamId, out dataStreamToImport);

                    // Only the DataStream element is deserialized; the id element beside it serves
                    // just for the lookup above.
                    using (XmlReader reader = document.Root.Element(ns + "DataStream").CreateReader())
                    {
                        DataStream dataStream = (DataStream)serializer.Deserialize(reader);
                        try
                        {
                            if(dataStreamToImport == null && definition.ImportType == DataStreamImportType.Import)
                            {
                                OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Adding of the dashboard suite {0} to the engine has started.", dataStream.Name) });
                                designService.AddDataStream(dataStream);
                                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("The dashboard suite {0} was successfully added to the engine.", dataStream.Name) });
                            }
                            if (dataStreamToImport != null && definition.ImportType == DataStreamImportType.RestoreFrom)
                            {
                                OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Updating of the dashboard suite {0} in the engine has started.", dataStreamToImport.Name) });
                                // The existing stream is deleted before the deserialized one is
                                // added, both through the design service.
                                designService.DeleteDataStream(dataStreamToImport);
                                designService.AddDataStream(dataStream);
                                OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("The dashboard suite {0} was successfully updated in engine.", dataStreamToImport.Name) });
                            }
                            // Stores the deserialized stream's id on the service through its
                            // internal interface whenever a stream was produced, whichever branch
                            // above ran.
                            if (dataStream != null && Service != null)
                            {
                                ((IDataStreamDeploymentServiceInternal)Service).ImportedDataStreamId = dataStream.Id;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                serializer.WorkflowElementDeserialized -= WorkflowElementDeserialized;
                serializer.WorkflowElementDeserializationError -= WorkflowElementDeserializationError;
            }
        }

        #region Internal

        /// <summary>
        /// Forwards each serialized element as a Success item, using the base class Definition
        /// rather than the Export parameter.
        /// </summary>
        private void WorkflowElementSerialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            OnItemExported(
                new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                {
                    ItemName = e.WorkflowElementName,
                    Definition = Definition,
                    ItemType = e.WorkflowElement.GetType().Name,
                });
        }

        /// <summary>
        /// Reports a failed element as a Failure item carrying the error; when the event has no
        /// element, the item type falls back to the DataStream type name.
        /// </summary>
        private void WorkflowElementSerializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            OnItemImported(
                new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                {
                    ItemName = e.WorkflowElementName,
                    Definition = Definition,
                    ItemType = e.WorkflowElement != null ? e.WorkflowElement.GetType().Name : typeof(SelleZo.Sequence.DataStreams.DataStream).Name,
                    Error = e.Error,
                });

        }

        /// <summary>
        /// Overwrites the creator and updater ids with the current authenticated user's id on each
        /// deserialized element that has those setters, so the stored values are the importing
        /// user's and not those in the package. Then reports a Success item.
        /// </summary>
        private void WorkflowElementDeserialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("CreatedById"))
                e.WorkflowElement.PropertyBag.Set("CreatedById", SecurityManager.CurrentAuthenticatedUser.UserId);

            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("UpdatedById"))
                e.WorkflowElement.PropertyBag.Set("UpdatedById", SecurityManager.CurrentAuthenticatedUser.UserId);

            OnItemImported(
                   new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                   {
                       ItemName = e.WorkflowElementName,
                       Definition = Definition,
                       ItemType = e.WorkflowElement.GetType().Name,
                   });
        }

        /// <summary>
        /// Reports a failed element as a Failure item carrying the error, with the same DataStream
        /// type-name fallback when no element is attached.
        /// </summary>
        private void WorkflowElementDeserializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            OnItemImported(
                  new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
                  {
                      ItemName = e.WorkflowElementName,
                      Definition = Definition,
                      ItemType = e.WorkflowElement != null ? e.WorkflowElement.GetType().Name : typeof(SelleZo.Sequence.DataStreams.DataStream).Name,
                      Error = e.Error,
                  });
        }

        #endregion
    }
}
