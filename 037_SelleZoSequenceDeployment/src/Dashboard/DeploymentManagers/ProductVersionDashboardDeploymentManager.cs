/*
 * Writes and reads a small XML file that records the package's product version. Export writes the
 * version inside a package element into a memory stream and adds that stream to the package as a
 * file. Import reads the same file back, parses the version and sets it on the package. Both
 * public methods reset the counter, do the work, raise a completion event with Success or Failure
 * and the count, and rethrow on failure. A missing file, a missing element or an unparsable
 * version all throw an exception with the invalid-package message.
 */
namespace SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using Utility;
    using SelleZo.Sequence.Utility;

    internal class ProductVersionDashboardDeploymentManager : DashboardDeploymentManager
    {
        internal ProductVersionDashboardDeploymentManager(DashboardDeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, DashboardExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Reset so the reported count covers only this call; after a successful export
            // ItemsProcessedCount is 1.
            this.CountProcessedItems = 0;

            try
            {
                this.ExportDashboardDeploymentVersion(package, definition);

                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                // The failure event carries the count reached before the exception; the bare throw
                // then rethrows with the original stack trace.
                this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });

                throw;
            }
        }

        private void ExportDashboardDeploymentVersion(DeploymentPackage package, DashboardExportDefinition definition)
        {
            using (var stream = new MemoryStream())
            {
                // XmlWriter does not close the MemoryStream by default, so the stream is still
                // usable after this using block disposes the writer and flushes its XML into it.
                using (var w = XmlWriter.Create(stream))
                {
                    w.WriteStartElement(Rs.XmlElementDashboardPackage);
                    w.WriteStartElement(Rs.XmlElementProductVersion);
                    // This text must stay readable by ProductVersion.TryParse in
                    // ImportDeploymentVersion, or import of the package fails.
                    w.WriteString(package.ProductVersion.ToString());
                    w.WriteEndElement();
                    w.WriteEndElement();
                    ++this.CountProcessedItems;
                }

                stream.Flush();
                // Rewind to the start so AddFile reads the whole document rather than starting at
                // the end of the written data.
                stream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameProductVersion, stream);
            }
        }

        internal override void Import(DeploymentPackage package, DashboardImportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);

            this.CountProcessedItems = 0;

            try
            {
                this.ImportDeploymentVersion(package, definition);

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

        private void ImportDeploymentVersion(DeploymentPackage package, DashboardImportDefinition definition)
        {
            XDocument doc = null;
            // Unlike the tables manager, a missing version file is an error here, not a silent
            // no-op.
            if (package.FileExists(Rs.FileNameProductVersion))
            {
                using (var r = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameProductVersion)))
                {
                    doc = XDocument.Load(r);
                }

                // Expected shape: a package element containing a product-version element whose
                // text is the version.
                var element = doc.Element(Rs.XmlElementDashboardPackage);
                if (element != null)
                {
                    var verElement = element.Element(Rs.XmlElementProductVersion);
                    ProductVersion prodVer = null;
                    // A missing element and a failed parse both fall through to the same
                    // invalid-package exception.
                    if (verElement != null && ProductVersion.TryParse(verElement.Value, out prodVer))
                    {
                        package.SetProductVersion(prodVer);

                        // Counted only after the version has been set on the package, so a
                        // successful import reports 1.
                        ++this.CountProcessedItems;
                    }
                    else
                    {
                        throw new Exception(Rs.ExInvalidPackage);
                    }
                }
                else
                {
                    throw new Exception(Rs.ExInvalidPackage);
                }
            }
            else
            {
                throw new Exception(Rs.ExInvalidPackage);
            }
        }
    }
}
