/*
 * Records the package's product version on export and restores it on import. Export writes
 * ProductVersion.ToString() as the text of a single root element into its own file in the package.
 * Import parses that text back and calls SetProductVersion on the package. A package without the
 * file gets a fixed default version instead. Both directions reset CountProcessedItems, then raise
 * started and completed events around the work, reporting success or failure.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    /// <summary>
    /// Manages Export/Import of the Product Version to/from a deployment package.
    /// </summary>
    internal sealed class ProductVersionDeploymentManager : DeploymentManager
    {
        #region Constructor's

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductVersionDeploymentManager"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        internal ProductVersionDeploymentManager(SolutionDeploymentService service)
            : base(service)
        {
        }

        #endregion Constructor's

        #region Manager specific functions override

        /// <summary>
        /// Exports the object metadata's with the specified package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        internal override void Export(DeploymentPackage package, SolutionExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            // The counter is reset so that each run reports only its own item.
            this.CountProcessedItems = 0;

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                // Export writes exactly one item, so a successful export reports
                // ItemsProcessedCount 1.
                ExportDeploymentVersion(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception e)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = e
                });

                // The exception is rethrown after the failure has been reported, so the caller
                // still sees the export fail.
                throw;
            }
        }

        /// <summary>
        /// Imports the object metadata's with the specified package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="definition">The definition.</param>
        internal override void Import(DeploymentPackage package, SolutionImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            this.CountProcessedItems = 0;

            try
            {
                OnImportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                ImportDeploymentVersion(package, definition);

                // Import never increments CountProcessedItems, so its events report 0 items.
                OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception e)
            {
                // The failure is reported only through ImportCompleted. The exception is not
                // rethrown, so Import returns normally.
                OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = this.CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = e
                });
            }
        }

        #endregion Manager specific functions override

        #region Manager specific functions

        private void ExportDeploymentVersion(DeploymentPackage package, SolutionExportDefinition definition)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    writer.WriteStartElement(Rs.XmlElementProductVersion);
                    // The text written here must be a format that ProductVersion.TryParse accepts
                    // when the package is imported.
                    writer.WriteString(package.ProductVersion.ToString());
                    writer.WriteEndElement();
                    // This is the only item this manager counts during export.
                    this.CountProcessedItems++;
                }

                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameProductVersion, stream);
            }
        }

        private void ImportDeploymentVersion(DeploymentPackage package, SolutionImportDefinition definition)
        {
            XDocument document = null;
            ProductVersion packageVersion = null;

            try
            {
                // Whether this file is present decides between reading the stored version and
                // falling back to the default below.
                if (package.FileExists(Rs.FileNameProductVersion))
                {
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameProductVersion)))
                    {
                        document = XDocument.Load(reader);
                    }

                    if (document != null)
                    {
                        // The version element is the document root itself, so the code uses
                        // document.Element rather than Root.Element.
                        XElement element = document.Element(Rs.XmlElementProductVersion);
                        if (element != null)
                        {
                            // Text that cannot be parsed leaves the package's product version
                            // unchanged.
                            if (ProductVersion.TryParse(element.Value, out packageVersion))
                            {
                                package.SetProductVersion(packageVersion);
                            }
                        }
                    }
                }
                else
                {
                    //package prior 6.1.1.0 - 6.1.1.0 is the first package with the ProductVersion element included. Hence, for previous versions we will assume package version to be 6.1.1.0 
                    ProductVersion.TryParse("6.1.1.0", out packageVersion);
                    package.SetProductVersion(packageVersion);
                }
            }
            catch (XmlException)
            {
            }
        }

        #endregion Manager specific functions
    }
}
