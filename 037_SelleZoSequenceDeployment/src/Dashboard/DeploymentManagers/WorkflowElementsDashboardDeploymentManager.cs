/*
 * Exports and imports dashboard filter forms as serialized workflow elements. Export looks up each
 * "Dashboard Filter" item through the monitoring service, serializes the forms of the filters it
 * finds into one XML file, and adds that file to the package. Import reads the file and
 * deserializes each DashboardFilterForm element. It adds forms that do not exist yet and, when
 * overwrite is set, replaces existing ones through an edit context. Serializer events are wired to
 * handlers for the duration of each call and removed in finally, which turns serializer callbacks
 * into item events. The deserialize handler also stamps creator and updater ids with the current
 * user.
 */
namespace SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Deployment.Serialization;
    using Forms;
    using Monitoring;
    using SelleZo.Sequence.Utility;
    using Runtime;
    using Security;
    using SelleZo.Sequence.Serialization;
    using XmlWorkflowElementSerializer = SelleZo.Sequence.Deployment.Serialization.XmlWorkflowElementSerializer;

    internal sealed class WorkflowElementsDashboardDeploymentManager : DashboardDeploymentManager
    {
        /// <summary>
        /// Starts as ProductVersion.Empty and is replaced with the package's version at the start
        /// of each Export and Import.
        /// </summary>
        private ProductVersion packageProductVersion = ProductVersion.Empty;

        internal WorkflowElementsDashboardDeploymentManager(DashboardDeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, DashboardExportDefinition definition)
        {
            SelleZo.Sequence.Security.Utility.Guard.ArgumentNotNull("package", package);

            this.CountProcessedItems = 0;

            try
            {
                this.packageProductVersion = package.ProductVersion;

                this.ExportWorkflowElements(package, definition);

                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });

                throw;
            }
        }

        internal override void Import(DeploymentPackage package, DashboardImportDefinition definition)
        {
            SelleZo.Sequence.Security.Utility.Guard.ArgumentNotNull("package", package);

            this.CountProcessedItems = 0;

            try
            {
                this.packageProductVersion = package.ProductVersion;

                this.ImportWorkflowElements(package, definition);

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

        private void ExportWorkflowElements(DeploymentPackage package, DashboardExportDefinition definition)
        {
            var serializer = new XmlWorkflowElementSerializer();

            // A new serializer is created for each call. The finally block unsubscribes these
            // handlers even if serialization throws.
            serializer.WorkflowElementSerialized += this.WorkflowElementSerialized;
            serializer.WorkflowElementSerializationError += this.WorkflowElementSerializationError;
            
            try
            {
                // Only items typed "Dashboard Filter" are exported by this manager; items of other
                // types are left to other managers.
                var items = definition.Items.Cast<DashboardDeploymentItem>().Where(item => item.Type == "Dashboard Filter");
                var monitoringService = this.Service.Engine.GetServiceWithCheck<IMonitoringService>();
                var dashboardFilterForms = new List<DashboardFilter>();
                IEnumerable<DashboardFilterForm> formsToImport;

                foreach (DashboardDeploymentItem item in items)
                {
                    var df = monitoringService.GetDashboardFilter(item.Id);
                    // An Id with no matching dashboard filter is dropped without any event or
                    // error.
                    if (df != null)
                    {
                        dashboardFilterForms.Add(df);
                    }
                }

                // This is a deferred projection to each filter's form; it is evaluated by the
                // serialize loop below.
                formsToImport = dashboardFilterForms.Select(df => df.Form);

                using (var stream = new MemoryStream())
                {
                    using (var w = XmlWriter.Create(stream))
                    {
                        w.WriteStartElement(Rs.XmlElementWorkflowElements);
                        // The option is set before any form is serialized, so it applies to every
                        // form in the file.
                        serializer.Options.ExcludePersistedObjects = false;
                        foreach (var form in formsToImport)
                        {
                            serializer.Serialize(w, form);
                            // Counts forms written. For example, 3 items where one filter is not
                            // found give a count of 2.
                            ++this.CountProcessedItems;
                        }

                        w.WriteEndElement();
                    }

                    stream.Flush();
                    // Rewind so AddFile reads the document from the start; the writer's disposal
                    // has already flushed its XML into the stream.
                    stream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNameWorkflowElements, stream);
                }
            }
            finally
            {
                serializer.WorkflowElementSerialized -= this.WorkflowElementSerialized;
                serializer.WorkflowElementSerializationError -= this.WorkflowElementSerializationError;
            }
        }

        private void ImportWorkflowElements(DeploymentPackage package, DashboardImportDefinition definition)
        {
            var serializer = new XmlWorkflowElementSerializer();

            try
            {
                // The handlers are subscribed inside try, so the finally below removes them on
                // every exit path.
                serializer.WorkflowElementDeserialized += this.WorkflowElementDeserialized;
                serializer.WorkflowElementDeserializationError += this.WorkflowElementDeserializationError;

                // When the workflow-elements file is absent, import completes with a count of 0
                // and no error.
                if (package.FileExists(Rs.FileNameWorkflowElements))
                {
                    XDocument doc = null;
                    // Forms are matched by the namespace the serializer writes and the
                    // "DashboardFilterForm" element name. Elements under any other name are ignored.
                    XNamespace ns = SelleZo.Sequence.Serialization.XmlWorkflowElementSerializerInternal.NamespaceURI;

                    using (var r = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
                    {
                        doc = XDocument.Load(r);
                    }

                    var frmService = this.Service.Engine.GetService<IFormDesignService>();

                    foreach (var dfEle in doc.Descendants(ns + "DashboardFilterForm"))
                    {
                        using (var reader = dfEle.CreateReader())
                        {
                            // Moves the reader onto the form element itself before handing it to
                            // the serializer.
                            reader.MoveToContent();
                            var dashFilterForm = (DashboardFilterForm)serializer.Deserialize(reader);
                            DashboardFilterForm persistedDashboardFilterForm = null;

                            // Only the out value is used: null means no stored form has this Id.
                            frmService.TryGetForm<DashboardFilterForm>(dashFilterForm.Id, out persistedDashboardFilterForm);

                            if (persistedDashboardFilterForm == null)
                            {
                                // New forms are added as deserialized, so they keep the Id they
                                // had in the package.
                                frmService.AddForm(dashFilterForm);

                                ++this.CountProcessedItems;
                            }
                            else
                            {
                                if (definition.Overwrite)
                                {
                                    // The edit context copies the incoming form over the stored
                                    // one and commits with SubmitChanges before it is disposed.
                                    using (var frmCtx = frmService.RequestEditContext(persistedDashboardFilterForm))
                                    {
                                        ((FormEditContext<DashboardFilterForm>)frmCtx).OverrideFrom(dashFilterForm);
                                        frmCtx.SubmitChanges();

                                        ++this.CountProcessedItems;
                                    }
                                }
                                else
                                {
                                    // Without overwrite, an existing form is left unchanged and
                                    // reported as skipped under "Title (Id = ...)".
                                    this.OnItemImportSkipped(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = string.Format("{0} (Id = {1})", dashFilterForm.Title, dashFilterForm.Id), ItemType = "DashboardFilterForm", Definition = definition });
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
                serializer.WorkflowElementDeserialized -= this.WorkflowElementDeserialized;
                serializer.WorkflowElementDeserializationError -= this.WorkflowElementDeserializationError;
            }
        }

        private void WorkflowElementSerialized(object sender, SelleZo.Sequence.Serialization.WorkflowElementSerializerEventArgs e)
        {
            // Maps the serializer's success callback to an ItemExported event, using the element's
            // runtime type name as the item type.
            this.OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = e.WorkflowElementName, Definition = this.Definition, ItemType = e.WorkflowElement.GetType().Name });
        }

        private void WorkflowElementSerializationError(object sender, SelleZo.Sequence.Serialization.WorkflowElementSerializerErrorEventArgs e)
        {
            // When the serializer reports no element, the item type falls back to the Workflow
            // type name.
            this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = e.WorkflowElementName, Definition = this.Definition, ItemType = e.WorkflowElement != null ? e.WorkflowElement.GetType().Name : typeof(Workflow).Name, Error = e.Error });
        }

        private void WorkflowElementDeserialized(object sender, SelleZo.Sequence.Serialization.WorkflowElementSerializerEventArgs e)
        {
            // Each id is stamped only if the element's property bag has a setter for it. An
            // element with CreatedById but no UpdatedById gets only its creator replaced.
            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("CreatedById"))
            {
                e.WorkflowElement.PropertyBag.Set<int>("CreatedById", SecurityManager.CurrentAuthenticatedUser.UserId);
            }

            if (e.WorkflowElement.PropertyBag.PropertySetters.Contains("UpdatedById"))
            {
                e.WorkflowElement.PropertyBag.Set<int>("UpdatedById", SecurityManager.CurrentAuthenticatedUser.UserId);
            }

            // Raised from inside deserialization, so the item event fires before the form is added
            // or overwritten by ImportWorkflowElements.
            this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = e.WorkflowElementName, Definition = this.Definition, ItemType = e.WorkflowElement.GetType().Name });
        }

        private void WorkflowElementDeserializationError(object sender, SelleZo.Sequence.Serialization.WorkflowElementSerializerErrorEventArgs e)
        {
            // Uses the same Workflow type-name fallback as the serialization error handler when no
            // element is available.
            this.OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = e.WorkflowElementName, Definition = this.Definition, ItemType = e.WorkflowElement != null ? e.WorkflowElement.GetType().Name : typeof(Workflow).Name, Error = e.Error });
        }
    }
}
