/*
 * Carries the engine and storage time zone ids through a deployment package. Export writes them
 * from the package into a small XML settings file. Import builds a settings document through
 * SelectImportItems, taking the ids from that file when the package has one and from the local
 * machine's time zone otherwise. It then resolves the ids and sets them back on the package.
 * Export rethrows a failure after reporting it, while Import reports a failure through
 * ImportCompleted with Failure and returns normally.
 */
namespace SelleZo.Sequence.Deployment
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using Obs;
    using Data;
    using Security.AccessControl;
    using Runtime;
    using Utility;
    using SelleZo.Sequence.Utility;

    internal class SystemSettingsDeploymentManager : DeploymentManager
    {
        internal SystemSettingsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;

            try
            {
                DeploymentProcessManagerEventArgs eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnExportStarted(eventArgs);

                ExportSystemSettings(package, definition);

                eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnExportCompleted(eventArgs);
            }
            catch (Exception ex)
            {
                DeploymentProcessManagerEventArgs eventArgsError =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    };

                OnExportCompleted(eventArgsError);
                throw;
            }
        }

        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Initializing the count of processed items.
            CountProcessedItems = 0;

            try
            {
                DeploymentProcessManagerEventArgs eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };

                OnImportStarted(eventArgs);

                ImportSystemSettings(package, definition);

                eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnImportCompleted(eventArgs);
            }
            catch (Exception ex)
            {
                DeploymentProcessManagerEventArgs eventArgsError =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    };

                // The failure is reported but not rethrown, so the caller carries on after a
                // failed settings import; Export, by contrast, rethrows.
                OnImportCompleted(eventArgsError);
            }
        }

        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            // No need to list any objects
        }

        /// <summary>
        /// Always writes a SystemSettings element with both time zone children, so the stream
        /// ImportSystemSettings reads is never empty. Values come from the packaged file when it
        /// exists; otherwise both are TimeZoneInfo.Local.Id.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            XmlDocument doc = null;

            writer.WriteStartElement(Rs.XmlElementSystemSettings);

            if (package.FileExists(Rs.FileNameSystemSettings))
            {
                doc = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameSystemSettings)))
                {
                    doc.Load(reader);

                }
                // The "//" XPath finds the first matching element anywhere in the file. Both
                // elements must be present when the file exists, because InnerText is read from
                // the result without a null check.
                XmlNode engineTimeZoneChild = doc.SelectSingleNode("//" + Rs.XmlElementEngineTimeZoneInfo);
                XmlNode storageTimeZoneChild = doc.SelectSingleNode("//" + Rs.XmlElementStorageTimeZoneInfo);
                writer.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
                writer.WriteString(engineTimeZoneChild.InnerText);
                writer.WriteEndElement();

                writer.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
                writer.WriteString(storageTimeZoneChild.InnerText);
                writer.WriteEndElement();
            }
            else
            {
                // Write engine time zone to xml
                writer.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
                writer.WriteString(TimeZoneInfo.Local.Id);
                writer.WriteEndElement();

                // Write storage time zone to xml
                writer.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
                writer.WriteString(TimeZoneInfo.Local.Id);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each element written increments CountProcessedItems, so a finished export reports 2 to
        /// the completed event.
        /// </summary>
        private void ExportSystemSettings(DeploymentPackage package, ExportDefinitions definition)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    writer.WriteStartElement(Rs.XmlElementSystemSettings);

                    // Write engine time zone to xml
                    writer.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
                    writer.WriteString(package.EngineTimeZone.Id.ToString());
                    writer.WriteEndElement();
                    CountProcessedItems++;

                    // Write storage time zone to xml
                    writer.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
                    writer.WriteString(package.EngineTimeZone.Id.ToString());
                    writer.WriteEndElement();
                    CountProcessedItems++;
                }

                // The writer is disposed first so its output is in ms, and the seek back to 0 lets
                // AddFile read from the start.
                ms.Flush();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                package.AddFile(Rs.FileNameSystemSettings, ms);
            }
        }

        /// <summary>
        /// Reads back the document that SelectImportItems produced and applies both time zones to
        /// the package.
        /// </summary>
        private void ImportSystemSettings(DeploymentPackage package, ImportDefinitions definition)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    SelectImportItems(writer, package, definition);

                }

                ms.Flush();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                if (ms.Length > 0)
                {

                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(ms))
                    {
                        try
                        {
                            XDocument systemSettingsDoc = XDocument.Load(reader);
                            // Both values sit directly under the SystemSettings root that
                            // SelectImportItems always writes.
                            string engineTimeZone = systemSettingsDoc.Element(Rs.XmlElementSystemSettings).Element(Rs.XmlElementEngineTimeZoneInfo).Value;
                            string storageTimeZone = systemSettingsDoc.Element(Rs.XmlElementSystemSettings).Element(Rs.XmlElementStorageTimeZoneInfo).Value;

                            // Both ids are resolved before either is set. If
                            // FindSystemTimeZoneById fails for one, for example with an id unknown
                            // on this machine, the empty catch leaves both package time zones as
                            // they were.
                            try
                            {
                                System.TimeZoneInfo engineTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(engineTimeZone);
                                System.TimeZoneInfo storageTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(storageTimeZone);

                                package.SetEngineTimeZoneInfo(engineTimeZoneInfo);
                                package.SetStorageTimeZoneInfo(storageTimeZoneInfo);
                            }
                            catch
                            {
                            }

                        }
                        catch (XmlException)
                        {
                            // Malformed XML ends the import silently, and Import still reports
                            // Success.
                            return;
                        }

                    }
                }
            }
        }
    }
}
