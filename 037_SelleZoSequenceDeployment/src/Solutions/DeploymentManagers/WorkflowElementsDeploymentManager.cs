/*
 * Exports a solution's workflow elements into a deployment package as one XML file, and imports
 * such a file back into the engine, either adding a new solution or overwriting an existing one.
 * Export and Import are the entry points; each stores the package's product version, resets the
 * processed-item count and raises completion events, including on failure before rethrowing.
 * During import, the serializer's per-element events report progress and stamp the current user
 * onto created and updated elements. A nested adapter can attach a converter that rewrites the
 * data-model fragment of older packages before the solution is mapped and handed to the design
 * service.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Serialization;
using XmlWorkflowElementSerializer = SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    /// <summary>
    /// Deployment manager for the workflow-elements part of a solution package; per-item progress
    /// is reported through the base class's OnItem* methods from serializer event handlers.
    /// </summary>
    internal sealed class WorkflowElementsDeploymentManager : DeploymentManager
    {
        /// <summary>
        /// Product version of the package currently being processed; overwritten at the start of
        /// each Export and Import and passed to the import adapter to decide whether legacy
        /// conversion is needed.
        /// </summary>
        private ProductVersion packageProductVersion = ProductVersion.Empty;

        internal WorkflowElementsDeploymentManager(SolutionDeploymentService service) : base(service)
        {
        }

        /// <summary>
        /// Runs the export and always raises OnExportCompleted, with Success and the item count on
        /// normal return or with Failure, the count reached so far and the exception otherwise.
        /// </summary>
        internal override void Export(DeploymentPackage package, SolutionExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Reset per run so the count reported in completion events covers only this export.
            CountProcessedItems = 0;

            try
            {
                // Stored before serialization so the rest of the run sees this package's version
                // rather than one left from an earlier call.
                this.packageProductVersion = package.ProductVersion;
                this.ExportWorkflowElements(package, definition);
                this.OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                this.OnExportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });
                // Rethrows with the original stack trace after the failure event, so callers see
                // the error as well as listeners.
                throw;
            }
        }

        /// <summary>
        /// Mirrors Export but also raises OnImportStarted first; the stored package version must be
        /// set before ImportWorkflowElements because the event adapter reads it there.
        /// </summary>
        internal override void Import(DeploymentPackage package, SolutionImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;

            try
            {
                // The started event is raised with Success and a count of zero, since
                // CountProcessedItems was just reset.
                this.OnImportStarted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
                this.packageProductVersion = package.ProductVersion;
                this.ImportWorkflowElements(package, definition);
                this.OnImportCompleted(new DeploymentProcessManagerEventArgs
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                // Failure event carries the exception and however many items were processed before
                // it occurred; the exception is then rethrown unchanged.
                this.OnImportCompleted(new DeploymentProcessManagerEventArgs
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
        /// Serializes the whole solution named by the definition's SolutionId under a single
        /// wrapper element and stores the result in the package under the workflow-elements file
        /// name, raising item events before and after.
        /// </summary>
        private void ExportWorkflowElements(DeploymentPackage package, SolutionExportDefinition definition)
        {
            XmlWorkflowElementSerializer workflowElementSerializer = new XmlWorkflowElementSerializer();
            // Subscribed so each serialized element and each serialization error is reported as an
            // item event while Serialize runs.
            workflowElementSerializer.WorkflowElementSerialized += new EventHandler<WorkflowElementSerializerEventArgs>(this.WorkflowElementSerialized);
            workflowElementSerializer.WorkflowElementSerializationError += new EventHandler<WorkflowElementSerializerErrorEventArgs>(this.WorkflowElementSerializationError);

            try
            {
                // The cast assumes the definition service returns a Solution; any other object
                // type throws InvalidCastException here and fails the export.
                Solution solution = (Solution)Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(definition.SolutionId);
                OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                {
                    Definition = definition,
                    CustomMessage = string.Format("Serialization of solution {0} has started.", solution.Name)
                });
                using (MemoryStream stream = new MemoryStream())
                {
                    // The writer is disposed before the stream is rewound, which flushes its
                    // buffered output into the memory stream.
                    using (XmlWriter writer = XmlWriter.Create(stream))
                    {
                        writer.WriteStartElement(Rs.XmlElementWorkflowElements);
                        // Set before Serialize so persisted objects are left out of the exported
                        // XML.
                        workflowElementSerializer.Options.ExcludePersistedObjects = true;
                        workflowElementSerializer.Serialize(writer, solution);
                        writer.WriteEndElement();
                    }
                    stream.Flush();
                    // Rewinding to the start lets the package read the full document; without it
                    // the stream would be positioned at its end.
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameWorkflowElements, stream);
                }
                OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                {
                    Definition = definition,
                    CustomMessage = string.Format("Serialization of solution {0} was successfully completed.", solution.Name)
                });
            }
            finally
            {
                // Removing a new delegate with the same target and method detaches the one added
                // earlier, so this serializer instance holds no references to the manager
                // afterwards, even when serialization throws.
                workflowElementSerializer.WorkflowElementSerialized -= new EventHandler<WorkflowElementSerializerEventArgs>(this.WorkflowElementSerialized);
                workflowElementSerializer.WorkflowElementSerializationError -= new EventHandler<WorkflowElementSerializerErrorEventArgs>(this.WorkflowElementSerializationError);
            }
        }

        /// <summary>
        /// Reads the package's workflow-elements file, deserializes the first solution element
        /// found, applies the definition's member mappings and then either updates an existing
        /// solution with the same Id or adds it as new.
        /// </summary>
        private void ImportWorkflowElements(DeploymentPackage package, SolutionImportDefinition definition)
        {
            XmlWorkflowElementSerializer workflowElementSerializer = null;
            SerializerEventRegistrationAdapter serializerEventRegistrationAdapter = null;
            try
            {
                workflowElementSerializer = new XmlWorkflowElementSerializer();
                // The adapter receives the package version stored by Import and may attach a
                // legacy converter to this same serializer.
                serializerEventRegistrationAdapter = new SerializerEventRegistrationAdapter(workflowElementSerializer, this.packageProductVersion);
                workflowElementSerializer.WorkflowElementDeserialized += new EventHandler<WorkflowElementSerializerEventArgs>(this.WorkflowElementDeserialized);
                workflowElementSerializer.WorkflowElementDeserializationError += new EventHandler<WorkflowElementSerializerErrorEventArgs>(this.WorkflowElementDeserializationError);
                // Registered after the manager's own handler, so for each deserialized element the
                // user stamping and item event run first and the converter runs second, following
                // multicast subscription order.
                serializerEventRegistrationAdapter.RegisterToWorkflowElementDeserializedEvent();

                XDocument document = null;

                // Loaded with the project's safe reader helper; a missing or unreadable package
                // file throws and fails the import.
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                {
                    document = XDocument.Load(reader);
                }

                // Only the first direct child of the root whose local name ends with "Solution" is
                // used, so an element named for example "HotOperationSolution" also matches.
                XElement solutionElement = document.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Solution"));

                // When no such element exists nothing is deserialized or added, and the import
                // still completes with Success.
                if (solutionElement != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The chosen element is written to its own stream so the serializer reads
                        // a document containing only that element.
                        using (XmlWriter docWriter = XmlWriter.Create(stream))
                        {
                            solutionElement.Save(docWriter);
                        }
                        stream.Flush();
                        stream.Seek(0, SeekOrigin.Begin);

                        // Reader settings skip comments and insignificant whitespace and prohibit
                        // DTDs with no resolver, so the deserializer sees only the element
                        // content.
                        var xmlReaderSettings = new XmlReaderSettings();
                        xmlReaderSettings.IgnoreComments = true;
                        xmlReaderSettings.IgnoreWhitespace = true;
                        xmlReaderSettings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        xmlReaderSettings.XmlResolver = null;

                        using (XmlReader reader = XmlReader.Create(stream, xmlReaderSettings))
                        {
                            this.OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage = "Deserialization of the solution has started."
                            });
                            // Moves the reader past any declaration onto the solution element,
                            // which the serializer expects as its starting node.
                            reader.MoveToContent();
                            // If the deserialized object is not a Solution the result is null and
                            // the rest of the import is skipped without error.
                            Solution solution = (workflowElementSerializer.Deserialize(reader)) as Solution;

                            IWorkflowDefinitionService definitionService = default(IWorkflowDefinitionService);
                            IWorkflowDesignService designService = default(IWorkflowDesignService);


                            definitionService = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
                            designService = Service.Engine.GetServiceWithCheck<IWorkflowDesignService>();

                            if (solution != null)
                            {
                                // Mappings are applied while the solution is attached to a
                                // temporary context built from the engine and extension manager;
                                // it is detached before the context is disposed.
                                using (DummyWorkflowContext context = new DummyWorkflowContext(Service.Engine, definitionService.ExtensionManager))
                                {
                                    solution.SetAsOwner();
                                    solution.AttachContext(context);
                                    // Mappings run on the fresh object before any comparison with
                                    // engine solutions, so mapped values are what gets added or
                                    // used for the override.
                                    ApplyMappings(solution, definition.Mappings);
                                    solution.DetachContext();
                                }

                                Solution correspondingSolution = default(Solution);
                                // Rejects a master workflow already claimed by another solution:
                                // if engine solution A has a different Id but the same
                                // MasterWorkflow.ToId as the imported one, the import throws.
                                // Either side having no master workflow skips the comparison.
                                if (definitionService.Solutions.Any(s => s.Id != solution.Id && s.MasterWorkflow != null && solution.MasterWorkflow != null && s.MasterWorkflow.ToId == solution.MasterWorkflow.ToId))
                                {
                                    throw new DeploymentException("The master workflow space that is defined in the solution being imported is defined as a master workflow space in another solution on the target system.");
                                }

                                // A match by Id decides between the update path and the add path;
                                // correspondingSolution stays null when none is found.
                                definitionService.TryGetSolution(solution.Id, out correspondingSolution);

                                if (correspondingSolution != null)
                                {
                                    WorkflowEditContext context = null;
                                    try
                                    {
                                        this.OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage = string.Format("Updating of the solution {0} in the engine has started.", solution.Name)
                                        });
                                        // Edits to an existing solution go through an edit context
                                        // requested from the design service for that solution.
                                        context = designService.RequestEditContext(correspondingSolution);
                                        // Plain Import refuses to touch an existing solution and
                                        // throws, RestoreFrom overwrites its content from the
                                        // imported one, and any other import type leaves the
                                        // switch without overriding before changes are submitted.
                                        switch (definition.ImportType)
                                        {
                                            case SolutionImportType.Import:
                                                throw Deployment.Utility.DeploymentThrowUtil.DeploymentException(string.Format("Solution \"{0}\" already exists!\n Choose Restore From option to overwrite it.", solution.Name));
                                            case SolutionImportType.RestoreFrom:
                                                context.OverrideFrom(solution);
                                                break;
                                        }
                                        // Submits all changes and ignores validation errors, so an
                                        // overwritten solution is stored even if it does not
                                        // validate.
                                        context.SubmitChanges(WorkflowEditContextSubmitOptions.All | WorkflowEditContextSubmitOptions.IgnoreValidationErrors);
                                        this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage = string.Format("The solution {0} was successfully updated in engine.", solution.Name)
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        throw ex;
                                    }
                                    finally
                                    {
                                        // The edit context is disposed on every path once it was
                                        // obtained; a failure while disposing is logged instead of
                                        // thrown so it cannot replace the exception already in
                                        // flight.
                                        if (context != null)
                                        {
                                            try
                                            {
                                                context.Dispose();
                                            }
                                            catch (Exception ex)
                                            {
                                                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    this.OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        Definition = definition,
                                        CustomMessage = string.Format("Adding of the solution {0} to the engine has started.", solution.Name)
                                    });
                                    // New solutions are added directly through the design service
                                    // with no edit context.
                                    designService.AddSolution(solution);
                                    this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                    {
                                        Definition = definition,
                                        CustomMessage = string.Format("The solution {0} was successfully added to the engine.", solution.Name)
                                    });
                                }
                            }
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
                // Detaches handlers in reverse of the setup; the adapter is only unregistered if
                // it was created, which can fail only after the serializer existed.
                if (workflowElementSerializer != null)
                {
                    workflowElementSerializer.WorkflowElementDeserialized -= new EventHandler<WorkflowElementSerializerEventArgs>(this.WorkflowElementDeserialized);
                    workflowElementSerializer.WorkflowElementDeserializationError -= new EventHandler<WorkflowElementSerializerErrorEventArgs>(this.WorkflowElementDeserializationError);
                    if (serializerEventRegistrationAdapter != null)
                    {
                        serializerEventRegistrationAdapter.UnregisterFromWorkflowElementDeserializedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the mapping helper registered for the solution's concrete runtime type and lets it
        /// apply the definition's member mappings to the solution.
        /// </summary>
        private void ApplyMappings(Solution solution, MemberMappingCollection[] mappings)
        {
            SolutionObsMappingManagerHelper helper = GetSolutionObsMappingManagerHelper(solution.GetType());
            helper.ApplyMappings(solution, mappings);
        }

        /// <summary>
        /// Looks up a helper type for the given solution type in an embedded XML resource and
        /// instantiates it; the resource is read again on every call.
        /// </summary>
        private SolutionObsMappingManagerHelper GetSolutionObsMappingManagerHelper(Type solutionType)
        {
            XDocument contentDocument = null;
            SolutionObsMappingManagerHelper helper = null;

            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(GetSolutionObsMappingManagerHelpersResourceStream(GetType().Assembly)))
            {
                contentDocument = XDocument.Load(reader);
            }

            if (contentDocument != null)
            {
                // A helper entry matches only when its solutiontype attribute equals the full
                // assembly-qualified name, so the same type from a different assembly version does
                // not match.
                XElement helperElement = contentDocument.Root.Elements("helper").FirstOrDefault(el => el.Attribute("solutiontype").Value == solutionType.AssemblyQualifiedName);
                if (helperElement != null)
                {
                    // The helper is created through a non-public instance constructor taking the
                    // deployment service as its single argument.
                    helper = (SolutionObsMappingManagerHelper)Activator.CreateInstance(
                                Type.GetType(helperElement.Attribute("helpertype").Value),
                                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance,
                                null, new object[] { Service }, CultureInfo.CurrentCulture);
                }
            }

            // Returns null when no helper entry matches the solution type.
            return helper;
        }

        /// <summary>
        /// Returns the first manifest resource of the assembly whose name ends with the helpers
        /// file name, ignoring case, so the namespace prefix of the resource name does not matter.
        /// </summary>
        private Stream GetSolutionObsMappingManagerHelpersResourceStream(Assembly assembly)
        {
            var resourceFile = "SolutionObsMappingManagerHelpers.xml";
            foreach (var resource in assembly.GetManifestResourceNames())
            {
                if (resource.EndsWith(resourceFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly.GetManifestResourceStream(resource);
                }
            }

            // With no matching resource, a deployment error naming the file and assembly is thrown
            // rather than returning null.
            throw Deployment.Utility.DeploymentThrowUtil.ResourceFileDoesNotExist(resourceFile, assembly);
        }

        /// <summary>
        /// Reports a failed element during import; when the serializer gives no element, the item
        /// type falls back to the Solution type name.
        /// </summary>
        private void WorkflowElementDeserializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
            {
                ItemName = e.WorkflowElementName,
                Definition = this.Definition,
                ItemType = (e.WorkflowElement != null) ? e.WorkflowElement.GetType().Name : typeof(Solution).Name,
                Error = e.Error
            });
        }

        /// <summary>
        /// Runs for each deserialized element and replaces its creator and updater ids with the
        /// current authenticated user's id before reporting it as imported.
        /// </summary>
        private void WorkflowElementDeserialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            // Only properties that have a registered setter are stamped, so element types without
            // these fields are left untouched.
            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("CreatedById"))
            {
                e.WorkflowElement.PropertyBag.Set<int>("CreatedById", SecurityManager.CurrentAuthenticatedUser.UserId);
            }
            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("UpdatedById"))
            {
                e.WorkflowElement.PropertyBag.Set<int>("UpdatedById", SecurityManager.CurrentAuthenticatedUser.UserId);
            }
            // Every successfully deserialized element produces one item event named after the
            // element and typed by its runtime class.
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
            {
                ItemName = e.WorkflowElementName,
                Definition = this.Definition,
                ItemType = e.WorkflowElement.GetType().Name
            });
        }

        /// <summary>
        /// Reports export-time serialization failures with the same fields as import failures,
        /// falling back to the Solution type name when no element is given.
        /// </summary>
        private void WorkflowElementSerializationError(object sender, WorkflowElementSerializerErrorEventArgs e)
        {
            OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
            {
                ItemName = e.WorkflowElementName,
                Definition = this.Definition,
                ItemType = (e.WorkflowElement != null) ? e.WorkflowElement.GetType().Name : typeof(Solution).Name,
                Error = e.Error
            });
        }

        /// <summary>
        /// One success item event per serialized element, typed by the element's runtime class.
        /// </summary>
        private void WorkflowElementSerialized(object sender, WorkflowElementSerializerEventArgs e)
        {
            OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
            {
                ItemName = e.WorkflowElementName,
                Definition = this.Definition,
                ItemType = e.WorkflowElement.GetType().Name
            });
        }

        /// <summary>
        /// Conditionally attaches the legacy IntToLongConverter to a serializer and later detaches
        /// it, keeping the converter instance so the same delegate can be removed.
        /// </summary>
        private class SerializerEventRegistrationAdapter
        {
            private XmlWorkflowElementSerializer serializer;
            /// <summary>
            /// Stays null unless registration decided conversion was needed; unregistration relies
            /// on this to know whether anything was attached.
            /// </summary>
            private IntToLongConverter intToLongConverter;
            private ProductVersion packageProductVersion;

            public SerializerEventRegistrationAdapter(XmlWorkflowElementSerializer serializer, ProductVersion packageProductVersion)
            {
                this.serializer = serializer;
                this.packageProductVersion = packageProductVersion;
            }

            /// <summary>
            /// Attaches the converter only for packages older than a fixed threshold version and
            /// only when the HotOperationSolution type can be resolved at run time.
            /// </summary>
            public void RegisterToWorkflowElementDeserializedEvent()
            {
                ProductVersion serializationChangedVersion;
                // Threshold version parsed from a literal; packages at or above it are assumed to
                // already contain the converted data model.
                ProductVersion.TryParse("8.3.0.0", out serializationChangedVersion);
                // Passing false makes Type.GetType return null instead of throwing when the
                // assembly is not available.
                Type hotOperationSolutionType = Type.GetType("SelleZo.Sequence.HotOperations.HotOperationSolution, SelleZo.Sequence.HotOperations, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", false);

                if (packageProductVersion < serializationChangedVersion && hotOperationSolutionType != (Type)null)
                {
                    intToLongConverter = new IntToLongConverter();
                    this.serializer.WorkflowElementDeserialized += new EventHandler<WorkflowElementSerializerEventArgs>(intToLongConverter.WorkflowElementDeserialized);
                }
            }

            /// <summary>
            /// Safe to call when nothing was registered, since it does nothing while the converter
            /// field is null.
            /// </summary>
            public void UnregisterFromWorkflowElementDeserializedEvent()
            {
                if (this.intToLongConverter != null)
                {
                    this.serializer.WorkflowElementDeserialized -= new EventHandler<WorkflowElementSerializerEventArgs>(this.intToLongConverter.WorkflowElementDeserialized);
                }
            }
        }

        /// <summary>
        /// Rewrites the entity model fragment of an older HotOperationSolution so a renamed data
        /// source and several id properties match the newer model.
        /// </summary>
        private class IntToLongConverter
        {
            public IntToLongConverter()
            {
            }

            internal void WorkflowElementDeserialized(object sender, WorkflowElementSerializerEventArgs e)
            {
                // Elements of any other type pass through unchanged.
                if (e.WorkflowElement is HotOperations.HotOperationSolution)
                {
                    HotOperations.HotOperationSolution solution = (HotOperations.HotOperationSolution)e.WorkflowElement;

                    // A missing data model or a blank fragment leaves the solution as it is.
                    if (solution.DataModel != null && !string.IsNullOrWhiteSpace(solution.DataModel.EntityModelFragment))
                    {
                        XNamespace modelingNamespace = "http://pmnsoft.com/sequence/2010/11/data/modeling";
                        // Whitespace is preserved on load so only the changed attributes differ
                        // when the fragment is written back.
                        XDocument document = XDocument.Parse(solution.DataModel.EntityModelFragment, LoadOptions.PreserveWhitespace);

                        // Finds the first entity type directly under the root's EntityContainer
                        // that is named TaskRoleAssignment and still points at the
                        // TaskEmployeeAssignments data source.
                        XElement setEntityElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                                               .Elements(modelingNamespace + "EntityType")
                                                               .FirstOrDefault(et => et.Attribute("Name") != null && et.Attribute("DataSource") != null &&
                                                                               et.Attribute("Name").Value == "TaskRoleAssignment" &&
                                                                               et.Attribute("DataSource").Value == "TaskEmployeeAssignments");
                        if (setEntityElement != null)
                        {
                            // After this rename the entity's DataSource reads TaskRoleAssignments,
                            // so the TaskEmployeeAssignments lookups below no longer find it and
                            // the TaskRoleAssignments lookups do.
                            setEntityElement.Attribute("DataSource").Value = "TaskRoleAssignments";
                        }
                        //entity cases "CaseId" -> Int64
                        XElement propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                                        .Elements(modelingNamespace + "EntityType")
                                                        .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "Cases")
                                                        .Elements(modelingNamespace + "EntityProperty")
                                                        .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "CaseId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        // Same pattern as the Cases lookup: the first CaseId property of entities
                        // on AllocatedCases has its TypeKind set to Int64, and only the first
                        // match is changed.
                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                        .Elements(modelingNamespace + "EntityType")
                                        .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "AllocatedCases")
                                        .Elements(modelingNamespace + "EntityProperty")
                                        .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "CaseId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        // Tasks entities: their ActivityInstanceId and, in the next lookup,
                        // MasterWorkflowInstanceId become Int64, each only when the property has
                        // both Name and TypeKind attributes.
                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                  .Elements(modelingNamespace + "EntityType")
                                  .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "Tasks")
                                  .Elements(modelingNamespace + "EntityProperty")
                                  .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "ActivityInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                  .Elements(modelingNamespace + "EntityType")
                                  .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "Tasks")
                                  .Elements(modelingNamespace + "EntityProperty")
                                  .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "MasterWorkflowInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        // AllocatedTasks entities get the same two id properties widened to Int64.
                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                        .Elements(modelingNamespace + "EntityType")
                                        .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "AllocatedTasks")
                                        .Elements(modelingNamespace + "EntityProperty")
                                        .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "ActivityInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                        .Elements(modelingNamespace + "EntityType")
                                        .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "AllocatedTasks")
                                        .Elements(modelingNamespace + "EntityProperty")
                                        .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "MasterWorkflowInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        // Applies to entity types that still use TaskEmployeeAssignments after the
                        // rename above, for example one not named TaskRoleAssignment.
                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                 .Elements(modelingNamespace + "EntityType")
                                 .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "TaskEmployeeAssignments")
                                 .Elements(modelingNamespace + "EntityProperty")
                                 .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "ActivityInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                .Elements(modelingNamespace + "EntityType")
                                .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "TaskEmployeeAssignments")
                                .Elements(modelingNamespace + "EntityProperty")
                                .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "MasterWorkflowInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }


                        // TaskRoleAssignments entities, including one just renamed from
                        // TaskEmployeeAssignments, get their instance id properties widened to
                        // Int64.
                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                 .Elements(modelingNamespace + "EntityType")
                                 .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "TaskRoleAssignments")
                                 .Elements(modelingNamespace + "EntityProperty")
                                 .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "ActivityInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        propertyElement = document.Root.Elements(modelingNamespace + "EntityContainer")
                                .Elements(modelingNamespace + "EntityType")
                                .Where(et => et.Attribute("DataSource") != null && et.Attribute("DataSource").Value == "TaskRoleAssignments")
                                .Elements(modelingNamespace + "EntityProperty")
                                .FirstOrDefault(ep => ep.Attribute("Name") != null && ep.Attribute("TypeKind") != null && ep.Attribute("Name").Value == "MasterWorkflowInstanceId");
                        if (propertyElement != null)
                        {
                            propertyElement.Attribute("TypeKind").Value = "Int64";
                        }

                        // The modified document is written back as text and replaces the
                        // solution's fragment.
                        var sb = new StringBuilder();
                        // The declaration is set to utf-16 to match the UTF-16 text a StringWriter
                        // produces.
                        document.Declaration = new XDeclaration("1.0", "utf-16", "yes");

                        using (var sw = new StringWriter(sb))
                        {
                            document.Save(sw);
                        }

                        // The fragment is replaced only when something was written, so an empty
                        // result never overwrites the existing model.
                        if (sb.Length > 0) solution.DataModel.EntityModelFragment = sb.ToString();
                    }
                }
            }
        }
    }
}
