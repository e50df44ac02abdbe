/*
 * Exports the global workflow variables that one workflow uses into a package file, and imports
 * that file back into the engine's global variable definition. Export keeps the engine's global
 * variables whose names match variables flagged IsGlobal on the workflow. It serializes them under
 * a root element holding the current user id and the local time, then adds the stream to the
 * package. Import first writes a filtered copy of the package file through SelectImportItems into
 * a memory stream, deserializes that copy, then adds new variables and replaces same-named ones in
 * one edit context. Export and Import both reset CountProcessedItems, which the serializer event
 * handlers increment, and they wrap the work in started and completed events.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
    /// <summary>
    /// Implementation of IDeploymentManager that will export or import the global workflow variables.
    /// </summary>
    internal sealed class GlobalWorkflowVariablesDeploymentManager : DeploymentManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalWorkflowVariablesDeploymentManager"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal GlobalWorkflowVariablesDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// Selects the import items.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            // importDocument stays null when the package has no variables file; the root and Items
            // elements are still written, so the reader gets a definition with no items.
            XmlDocument importDocument = null;

            // The root element, its type attribute and the Items child follow the same layout that
            // ExportGlobalWorkflowVariables writes, so ImportGlobalWorkflowVariables can read this
            // output with the same deserializer.
            writer.WriteStartElement(Rs.XmlElementGlobalWorkflowVariableDefinition, XmlWorkflowElementSerializer.NamespaceURI);
            writer.WriteAttributeString(Rs.XmlAttributeType, typeof(GlobalWorkflowVariableDefinition).AssemblyQualifiedName);
            {
                // UpdatedById and UpdatedAt take the current user and the local time of this call,
                // not values stored in the package.
                writer.WriteStartElement("UpdatedById");
                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(Int32).FullName);
                writer.WriteValue(Service.Engine.GetCurrentUser().UserId);
                writer.WriteEndElement();
                writer.WriteStartElement("UpdatedAt");
                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(DateTime).FullName);
                writer.WriteValue(DateTime.Now);
                writer.WriteEndElement();

                writer.WriteStartElement(Rs.XmlElementItems);
                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(WorkflowVariableCollection).AssemblyQualifiedName);
                {
                    // Without the package file the Items element stays empty, and
                    // ImportGlobalWorkflowVariables then finds zero items and never opens an edit
                    // context.
                    if (package.FileExists(Rs.FileNameGlobalWorkflowVariables))
                    {
                        importDocument = new XmlDocument();
                        // The whole package file is loaded into an XmlDocument so it can be
                        // queried by XPath for each selected name below.
                        using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameGlobalWorkflowVariables)))
                        {
                            importDocument.Load(reader);
                        }

                        // A null or empty ObjectsXml copies nothing, so an import with no
                        // selection writes an empty Items element rather than every variable in
                        // the package.
                        if (!string.IsNullOrEmpty(definition.ObjectsXml) && importDocument != null)
                        {
                            XPathNavigator definitionNavigator = importDocument.CreateNavigator();
                            XPathDocument objectXpathDocument;

                            using (XmlReader xreader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                                objectXpathDocument = new XPathDocument(xreader);

                            // Each node returned here gives, in its name attribute, one variable
                            // name to look up in the package document.
                            XPathNodeIterator objectIterator = GetItemsToImport(objectXpathDocument, Rs.XmlElementGlobalWorkflowVariables);

                            // The prefix used in the query below must be bound in this manager; an
                            // unbound prefix makes the XPath selection fail.
                            XmlNamespaceManager nsmgr = new XmlNamespaceManager(definitionNavigator.NameTable);
                            nsmgr.AddNamespace("sellezo", "http://pmnsoft.com/sequence/2008/03/metadata");

                            while (objectIterator.MoveNext())
                            {
                                // Example: a selected object whose name attribute is Rate picks
                                // the first variable element under the root's Items element whose
                                // name child has the text Rate.
                                var itemToImport = definitionNavigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/sellezo:{0}/sellezo:{1}/sellezo:{2}[sellezo:{3}/text() = '{4}']",
                                    Rs.XmlElementGlobalWorkflowVariableDefinition,
                                    Rs.XmlElementItems,
                                    Rs.XmlElementWorkflowVariable,
                                    Rs.XmlElementName,
                                    objectIterator.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)), nsmgr);

                                // Selected names with no matching variable in the package are
                                // skipped without an event. Each match is copied whole into the
                                // Items element being written, in the order of the selection.
                                if (itemToImport != null)
                                {
                                    itemToImport.WriteSubtree(writer);
                                }
                            }
                        }
                    }
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates the deployment items list.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="package">The package.</param>
        /// <param name="importType">Type of the import.</param>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            try
            {
                // One section element is written for the global variables even when the package
                // has no file, which gives an empty section.
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementGlobalWorkflowVariables);

                if (package.FileExists(Rs.FileNameGlobalWorkflowVariables))
                {
                    XNamespace nsmgr = XmlWorkflowElementSerializer.NamespaceURI;
                    XDocument importDocument = null;
                    using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameGlobalWorkflowVariables)))
                    {
                        importDocument = XDocument.Load(reader);
                    }
                    // The file must have an Items child under its root, and each variable must
                    // have a name child, because Element returns null when no such child exists.
                    foreach (var variable in importDocument.Root.Element(nsmgr + Rs.XmlElementItems).Elements(nsmgr + Rs.XmlElementWorkflowVariable))
                    {
                        string variableName = variable.Element(nsmgr + Rs.XmlElementName).Value;
                        // Example: a variable named Rate yields an object entry with type set to
                        // the variable element name, Id and Name both Rate, Priority 100 and
                        // Remove False, so the name serves as the item's identity.
                        writer.WriteStartElement(Rs.XmlElementObject);
                        writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementWorkflowVariable);
                        writer.WriteAttributeString(Rs.XmlAttributeId, variableName);
                        writer.WriteAttributeString(Rs.XmlAttributeName, variableName);
                        writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                        writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            catch
            {
                throw;
            }
        }

        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // The count starts at zero for each run; WorkflowElementSerialized increments it, so
            // the completed event reports only items serialized by this call.
            CountProcessedItems = 0;

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });

                ExportGlobalWorkflowVariables(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            }
            catch (Exception ex)
            {
                // On failure the completed event carries Failure, the exception and the count
                // reached so far, and the bare throw passes the exception on with its stack
                // intact.
                OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex,
                });

                throw;
            }
        }

        /// <summary>
        /// Exports the global workflow variables.
        /// </summary>
        private void ExportGlobalWorkflowVariables(DeploymentPackage package, ExportDefinitions definition)
        {
            // The handlers are attached only for this call and detached in finally, so serializer
            // events count items and raise item events only while this export runs.
            var serializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();
            serializer.WorkflowElementSerialized += WorkflowElementSerialized;
            serializer.WorkflowElementSerializationError += WorkflowElementSerializationError;

            try
            {
                var definitionService = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();

                // definition.WorkflowId chooses the workflow whose variables decide which global
                // variables are exported.
                Workflow wf = definitionService.GetWorkflow(definition.WorkflowId);

                OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                {
                    Definition = definition,
                    CustomMessage = string.Format(CultureInfo.CurrentCulture,
                        "Serialization of workflow {0} has started.", wf.Name)
                });

                // When the engine's global variables are not a GlobalWorkflowVariableDefinition,
                // no file is added, but the exported event below is still raised.
                var globalDef = definitionService.GlobalVariables as GlobalWorkflowVariableDefinition;

                if (globalDef != null)
                {
                    // Example: the global items are A, B and C, and the workflow has A flagged
                    // global and B not flagged; only A is kept. The query is lazy and runs during
                    // the foreach below.
                    var globalVariables = globalDef.Items.Where(v => wf.Variables.FirstOrDefault(wv => wv.IsGlobal && wv.Name == v.Name) != null);
                    
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The XmlWriter is disposed before the stream is rewound, which flushes
                        // its buffered output into ms; AddFile therefore sees the complete
                        // document.
                        using (XmlWriter writer = XmlWriter.Create(ms))
                        {
                            writer.WriteStartElement(Rs.XmlElementGlobalWorkflowVariableDefinition, XmlWorkflowElementSerializer.NamespaceURI);
                            writer.WriteAttributeString(Rs.XmlAttributeType, typeof(GlobalWorkflowVariableDefinition).AssemblyQualifiedName);
                            {
                                writer.WriteStartElement("UpdatedById");
                                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(Int32).FullName);
                                writer.WriteValue(Service.Engine.GetCurrentUser().UserId);
                                writer.WriteEndElement();
                                writer.WriteStartElement("UpdatedAt");
                                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(DateTime).FullName);
                                writer.WriteValue(DateTime.Now);
                                writer.WriteEndElement();
                                writer.WriteStartElement(Rs.XmlElementItems);
                                writer.WriteAttributeString(Rs.XmlAttributeType, typeof(WorkflowVariableCollection).AssemblyQualifiedName);
                                {
                                    foreach (var variable in globalVariables)
                                    {
                                        serializer.Options.ExcludePersistedObjects = false;
                                        serializer.Serialize(writer, variable);
                                    }
                                }
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                        ms.Flush();
                        // Rewinding lets AddFile read the document from its first byte rather than
                        // from the end where writing stopped.
                        ms.Seek(0, SeekOrigin.Begin);
                        package.AddFile(Rs.FileNameGlobalWorkflowVariables, ms);
                    }
                }

                OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                {
                    Definition = definition,
                    CustomMessage = string.Format(CultureInfo.CurrentCulture,
                        "Serialization of workflow {0} was successfully completed.", wf.Name)
                });
            }
            finally
            {
                serializer.WorkflowElementSerialized -= WorkflowElementSerialized;
                serializer.WorkflowElementSerializationError -= WorkflowElementSerializationError;
            }
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // The count starts at zero; WorkflowElementDeserialized increments it during
            // deserialization, and the completed or failed event reports that total.
            CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });

                ImportGlobalWorkflowVariables(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex,
                });

                throw;
            }
        }

        /// <summary>
        /// Imports the global workflow variables.
        /// </summary>
        private void ImportGlobalWorkflowVariables(DeploymentPackage package, ImportDefinitions definition)
        {
            // The serializer is declared outside the try so the finally block can detach its
            // handlers; it stays null when a service lookup throws before it is created.
            SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer workflowElementSerializer = null;
            try
            {
                var workflowVariablesService = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
                var designService = Service.Engine.GetServiceWithCheck<IWorkflowDesignService>();
                workflowElementSerializer = new SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer();
                workflowElementSerializer.WorkflowElementDeserialized += WorkflowElementDeserialized;
                workflowElementSerializer.WorkflowElementDeserializationError += WorkflowElementDeserializationError;
                using (MemoryStream xmlReaderSource = new MemoryStream())
                {
                    // SelectImportItems writes the filtered definition into the memory stream.
                    // Disposing the writer flushes it before the stream is rewound for reading.
                    using (var writer = XmlWriter.Create(xmlReaderSource))
                    {
                        SelectImportItems(writer, package, definition);
                    }

                    xmlReaderSource.Flush();
                    xmlReaderSource.Seek(0, SeekOrigin.Begin); 
                    // With comments and whitespace ignored, the deserializer sees only elements
                    // and text. With DTDs prohibited and no resolver, no external resources are
                    // fetched while reading.
                    var readerSettings = new XmlReaderSettings();
                    readerSettings.IgnoreComments = true;
                    readerSettings.IgnoreWhitespace = true;
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(xmlReaderSource, readerSettings))
                    {
                        try
                        {
                            OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Deserialization of global workflow variables has started.")
                            });

                            // MoveToContent skips the XML declaration and places the reader on the
                            // root definition element before Deserialize starts.
                            reader.MoveToContent();
                            var importGlobalDef = workflowElementSerializer.Deserialize(reader) as GlobalWorkflowVariableDefinition;
                            var reference = workflowVariablesService.GlobalVariables as GlobalWorkflowVariableDefinition;

                            // A result that is not a definition, or one with no items, skips the
                            // edit context so nothing is submitted; the completion event below is
                            // still raised.
                            if (importGlobalDef != null && importGlobalDef.Items.Count > 0)
                            {
                                // Variables are split by name against the engine's current
                                // definition. Example: the engine has A and B and the import has B
                                // and C, so C is new and B is changed.
                                var newVariables = importGlobalDef.Items.Where(iv => reference.Items.FirstOrDefault(v => v.Name == iv.Name) == null);
                                var changedVariables = importGlobalDef.Items.Where(iv => reference.Items.FirstOrDefault(v => v.Name == iv.Name) != null);   

                                // Additions and replacements are made on the edit context's root
                                // element and are submitted together at the end of the block.
                                using (var editContext = designService.RequestEditContext(reference))
                                {
                                    GlobalWorkflowVariableDefinition editedDefinition = (GlobalWorkflowVariableDefinition)editContext.RootWorkflowElement;
                                    foreach (var variable in newVariables)
                                    {
                                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            ItemName = variable.Name,
                                            Definition = definition,
                                            ItemType = "WorkflowVariable"
                                        });

                                        editedDefinition.Items.Add(variable);

                                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            ItemName = variable.Name,
                                            Definition = definition,
                                            ItemType = "WorkflowVariable"
                                        });
                                    }

                                    foreach (var changedVariable in changedVariables)
                                    {
                                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            ItemName = changedVariable.Name,
                                            Definition = definition,
                                            ItemType = "WorkflowVariable"
                                        });

                                        // The edited definition is searched by name again to get
                                        // its own instance to replace, since changedVariable comes
                                        // from the imported document.
                                        var variableToReplace = editedDefinition.Items.FirstOrDefault(v => v.Name == changedVariable.Name);
                                        editedDefinition.Items.ReplaceItem(variableToReplace, changedVariable);

                                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            ItemName = changedVariable.Name,
                                            Definition = definition,
                                            ItemType = "WorkflowVariable"
                                        });
                                    }
                                    // Submission asks for a consistency check and full validation;
                                    // an exception from it propagates to Import, which reports
                                    // Failure and rethrows.
                                    editContext.SubmitChanges(WorkflowEditContextSubmitOptions.ConsistencyCheck | WorkflowEditContextSubmitOptions.FullValidation);
                                }
                            }

                            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Deserialization of global workflow variables was successfully completed.")
                            });
                        }
                        catch (XmlException ex)
                        {
                            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Deserialization of global workflow variables has failed."),
                                Error = ex
                            });
                            throw ex;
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
                // The null check covers the case where the services could not be obtained and the
                // serializer was never created or subscribed.
                if (workflowElementSerializer != null)
                {
                    workflowElementSerializer.WorkflowElementDeserialized -= WorkflowElementDeserialized;
                    workflowElementSerializer.WorkflowElementDeserializationError -= WorkflowElementDeserializationError;
                }
            }
        }

        /// <summary>
        /// Handles the WorkflowElementSerialized event of the serializer control.
        /// </summary>
        private void WorkflowElementSerialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            // Each serialized element raises the shared count that Export reports in its completed
            // event; Definition comes from the base class, not from the export argument.
            CountProcessedItems++;
            OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
            {
                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Serialization of {0} {1} was successfully completed.", e.WorkflowElementName, e.WorkflowElement.GetType().Name),
                Definition = Definition
            });
        }

        /// <summary>
        /// Handles the WorkflowElementSerializationError event of the serializer control.
        /// </summary>
        private void WorkflowElementSerializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
            {
                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Serialization of {0} {1} has failed.",
                                         e.WorkflowElementName,
                                         (e.WorkflowElement != null) ? e.WorkflowElement.GetType().Name : typeof(Workflow).Name),
                Definition = Definition,
                Error = e.Error,
            });
        }

        /// <summary>
        /// Handles the WorkflowElementDeserialized event of the deserializer control.
        /// </summary>
        private void WorkflowElementDeserialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            // Each deserialized element raises the count that Import reports when it completes or
            // fails.
            this.CountProcessedItems++;
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
            {
                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Deserialization of {0} {1} was successfully completed.",
                                            e.WorkflowElementName,
                                            e.WorkflowElement.GetType().Name),
                Definition = Definition,
            });
        }

        /// <summary>
        /// Handles the WorkflowElementDeserializationError event of the deserializer control.
        /// </summary>
        private void WorkflowElementDeserializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            // When the event has no element, the message uses the Workflow type name in place of
            // the element's type.
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
            {
                Definition = Definition,
                Error = e.Error,
                CustomMessage = string.Format(CultureInfo.CurrentCulture, "Deserialization of {0} {1} has failed.",
                                            e.WorkflowElementName,
                                            (e.WorkflowElement != null) ? e.WorkflowElement.GetType().Name : typeof(Workflow).Name),
            });
        }
    }
}
