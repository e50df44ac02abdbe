using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment {
    // Generic over the deployment service and its definitions, so that the workflow and the data stream
    // services share this step. Each service lists its managers under its own base (DeploymentManager,
    // Analytics.DeploymentManagers.DeploymentManager), so each has a named manager of that base that runs
    // this step: ProductVersionDeploymentManager below, ProductVersionDataStreamDeploymentManager.
    /// <summary>
    /// Product version deployment manager.
    /// </summary>
    internal class ProductVersionDeploymentManager<TService, TDefinition, TExportDefinition, TImportDefinition, TImportType> : DeploymentManager<TService, TDefinition, TExportDefinition, TImportDefinition, TImportType>
        where TExportDefinition : DeploymentDefinition
        where TImportDefinition : DeploymentDefinition {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">The deployment service</param>
        internal ProductVersionDeploymentManager(TService service)
            : base(service) {
        }

        /// <summary>
        /// Exports version of the engine to be used for synchronization
        /// </summary>
        /// <param name="package">Deployment package, the method should write file(s) to</param>
        /// <param name="definition">Export definitions (all, incremental)</param>
        internal override void Export(DeploymentPackage package, TExportDefinition definition) {
            Guard.ArgumentNotNull("package", package);

            // The count is reset here so that the progress reported in the events covers only this
            // run.
            CountProcessedItems = 0;

            try {
                OnExportStarted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });

                // Exactly one item is written, so a successful export reports a count of 1.
                ExportDeploymentVersion(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            } catch (Exception exc) {
                OnExportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = exc,
                });
                // A failed export is rethrown. A failed import, by contrast, is only reported.
                throw;
            }
        }

        /// <summary>
        /// Imports the product version from the deployment package
        /// </summary>
        /// <param name="package">The deployment package</param>
        /// <param name="definition">Import definitions (all, incremental)</param>
        internal override void Import(DeploymentPackage package, TImportDefinition definition) {
            // Failures are reported through the completion event but not rethrown. A bad or
            // missing version therefore never stops the rest of the deployment.
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;
            try {
                OnImportStarted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });

                ImportDeploymentVersion(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success,
                });
            } catch (Exception exc) {
                OnImportCompleted(new DeploymentProcessManagerEventArgs {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = exc,
                });
            }
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, TImportType importType) { }

        /// <summary>
        /// Selects items to import from the deployment package based on deployment definition
        /// </summary>
        /// <param name="writer">The xml writer of the package</param>
        /// <param name="package">The deployment package</param>
        /// <param name="definition">The deployment definition</param>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, TImportDefinition definition) {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            XmlDocument productVersion = null;

            writer.WriteStartElement(Rs.XmlElementProductVersion);

            if (package.FileExists(Rs.FileNameProductVersion)) {
                productVersion = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameProductVersion))) {
                    productVersion.Load(reader);
                }
                // Throws if the version file has no root version element, because node would be
                // null.
                XmlNode node = productVersion.SelectSingleNode(Rs.XmlElementProductVersion);
                writer.WriteString(node.InnerText);
            } else {
                // A package without a version file is treated as version 6.1.1.0.
                writer.WriteString("6.1.1.0");
            }

            writer.WriteEndElement();
        }

        private void ExportDeploymentVersion(DeploymentPackage package, TExportDefinition definition) {
            using (var stream = new MemoryStream()) {
                // The writer must be disposed before the stream position is reset, so that the
                // element is flushed into the stream.
                using (XmlWriter writer = XmlWriter.Create(stream)) {
                    writer.WriteStartElement(Rs.XmlElementProductVersion);

                    writer.WriteString(package.ProductVersion.ToString());

                    writer.WriteEndElement();

                    CountProcessedItems++;
                }
                
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameProductVersion, stream);
            }
        }

        private void ImportDeploymentVersion(DeploymentPackage package, TImportDefinition definition) {
            using (var stream = new MemoryStream()) {
                using (XmlWriter writer = XmlWriter.Create(stream)) {
                    SelectImportItems(writer, package, definition);
                }
                
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                // The selection step always writes a version element, so in practice the stream is
                // never empty here.
                if (stream.Length > 0) {
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(stream)) {
                        try {
                            var xDoc = XDocument.Load(reader);
                            string version = xDoc.Element(Rs.XmlElementProductVersion).Value;
                            ProductVersion productVersion = null;
                            // A version string that does not parse leaves the package version
                            // unchanged. Malformed XML is ignored in the same way.
                            if (ProductVersion.TryParse(version, out productVersion)) {
                                package.SetProductVersion(productVersion);
                            }
                        } catch (XmlException) { }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the named managers that run this step forward their own selection to it.
        /// </summary>
        internal void SelectItems(XmlWriter writer, DeploymentPackage package, TImportDefinition definition) {
            SelectImportItems(writer, package, definition);
        }
    }

    /// <summary>
    /// The workflow deployment service's product version manager: runs the step above over the workflow
    /// definitions and raises its events as its own, so the service sees this manager as the sender.
    /// </summary>
    internal class ProductVersionDeploymentManager : DeploymentManager {
        private readonly ProductVersionDeploymentManager<DeploymentService, DeploymentDefinition, ExportDefinitions, ImportDefinitions, ImportType> step;

        internal ProductVersionDeploymentManager(DeploymentService service)
            : base(service) {
            step = new ProductVersionDeploymentManager<DeploymentService, DeploymentDefinition, ExportDefinitions, ImportDefinitions, ImportType>(service);
            step.ExportStarted += (sender, e) => OnExportStarted(e);
            step.ExportCompleted += (sender, e) => OnExportCompleted(e);
            step.ImportStarted += (sender, e) => OnImportStarted(e);
            step.ImportCompleted += (sender, e) => OnImportCompleted(e);
        }

        internal override void Export(DeploymentPackage package, ExportDefinitions definition) {
            step.Export(package, definition);
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition) {
            step.Import(package, definition);
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType) {
            step.CreateDeploymentItemsList(writer, package, importType);
        }

        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition) {
            step.SelectItems(writer, package, definition);
        }
    }
}
