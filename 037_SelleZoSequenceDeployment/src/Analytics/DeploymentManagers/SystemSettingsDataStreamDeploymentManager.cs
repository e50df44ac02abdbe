/*
 * Stores and restores a deployment package's engine and storage time zone ids. Export writes both
 * ids into a small settings XML file in the package. Import rebuilds the same shape through
 * SelectImportItems, which copies the ids from that file or falls back to the local time zone when
 * the file is absent. It then resolves the ids and applies them to the package.
 */
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.Data;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
	internal class SystemSettingsDataStreamDeploymentManager : DeploymentManager
	{
		internal SystemSettingsDataStreamDeploymentManager(DataStreamDeploymentService service)
		  : base(service)
		{
		}

		#region Export
		/// <summary>
		/// Exports the settings between started and completed events; on error it reports a failed
		/// completion and then rethrows.
		/// </summary>
		internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(package), package);
			// The count is reset so that the completed event reports only the two items this
			// export writes.
			CountProcessedItems = 0;
			try
			{
				OnExportStarted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});

				ExportSystemSettings(package, definition);

				OnExportCompleted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});
			}
			catch (Exception ex)
			{
				OnExportCompleted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Failure,
					Error = ex
				});

				throw;
			}
		}
		#endregion

		#region Import
		/// <summary>
		/// Unlike Export, a failure here is reported through the completed event and is not
		/// rethrown, so the caller continues after it.
		/// </summary>
		internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(package), package);
			CountProcessedItems = 0;
			try
			{
				OnImportStarted(new DeploymentProcessManagerEventArgs
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});

				ImportSystemSettings(package, definition);

				OnImportCompleted(new DeploymentProcessManagerEventArgs
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});
			}
			catch (Exception ex)
			{
				OnImportCompleted(new DeploymentProcessManagerEventArgs
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Failure,
					Error = ex
				});
			}
		}

		internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
		{
		}

		/// <summary>
		/// Writes the settings root with its two time zone elements. When the package file is
		/// missing, the local machine's time zone id is used for both.
		/// </summary>
		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(writer), writer);
			Guard.ArgumentNotNull(nameof(package), package);
			Guard.ArgumentNotNull(nameof(definition), definition);

			XmlDocument xmlDocument = null;

			writer.WriteStartElement(Rs.XmlElementSystemSettings);

			if (package.FileExists(Rs.FileNameSystemSettings))
			{
				xmlDocument = new XmlDocument();
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameSystemSettings)))
				{
					xmlDocument.Load(reader);
				}
				// "//" searches the whole document, so each element is found at any depth and only
				// the first match is used.
				XmlNode engTimeZoneInfoNode = xmlDocument.SelectSingleNode("//" + Rs.XmlElementEngineTimeZoneInfo);
				XmlNode stgTimeZoneInfoNode = xmlDocument.SelectSingleNode("//" + Rs.XmlElementStorageTimeZoneInfo);

				writer.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
				writer.WriteString(engTimeZoneInfoNode.InnerText);
				writer.WriteEndElement();

				writer.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
				writer.WriteString(stgTimeZoneInfoNode.InnerText);
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
				writer.WriteString(TimeZoneInfo.Local.Id);
				writer.WriteEndElement();

				writer.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
				writer.WriteString(TimeZoneInfo.Local.Id);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		#endregion
		#region Helper methods

		/// <summary>
		/// Builds the settings XML in memory, counting each of the two elements as one processed
		/// item. The stream is then rewound so that AddFile reads it from the start.
		/// </summary>
		private void ExportSystemSettings(DeploymentPackage package, DataStreamExportDefinition definition)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter systemSettingsWriter = XmlWriter.Create(memoryStream))
				{
					systemSettingsWriter.WriteStartElement(Rs.XmlElementSystemSettings);
					systemSettingsWriter.WriteStartElement(Rs.XmlElementEngineTimeZoneInfo);
					systemSettingsWriter.WriteString(package.EngineTimeZone.Id.ToString());
					systemSettingsWriter.WriteEndElement();
					CountProcessedItems++;

					systemSettingsWriter.WriteStartElement(Rs.XmlElementStorageTimeZoneInfo);
					systemSettingsWriter.WriteString(package.EngineTimeZone.Id.ToString());
					systemSettingsWriter.WriteEndElement();
					CountProcessedItems++;
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);
				package.AddFile(Rs.FileNameSystemSettings, memoryStream);
			}
		}

		/// <summary>
		/// Writes the selection to memory, parses it back and applies the time zones; the Length
		/// check skips parsing when nothing was written.
		/// </summary>
		private void ImportSystemSettings(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(memoryStream))
				{
					SelectImportItems(writer, package, definition);
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);
				if (memoryStream.Length > 0)
				{
					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(memoryStream))
					{
						try
						{
							var doc = XDocument.Load(reader);

							string engineTimeZoneInfoId = doc.Element(Rs.XmlElementSystemSettings).Element(Rs.XmlElementEngineTimeZoneInfo).Value;
							string storageTimeZoneInfoId = doc.Element(Rs.XmlElementSystemSettings).Element(Rs.XmlElementStorageTimeZoneInfo).Value;

							// Both ids are resolved before either is set. If one id is unknown on
							// this machine, FindSystemTimeZoneById throws and neither package time
							// zone changes.
							try
							{
								TimeZoneInfo engTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(engineTimeZoneInfoId);
								TimeZoneInfo stgTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(storageTimeZoneInfoId);

								package.SetEngineTimeZoneInfo(engTimeZoneInfo);
								package.SetStorageTimeZoneInfo(stgTimeZoneInfo);
							}
							catch // if not found use the Engine machine's time zone info
							{
							}
						}
						catch (XmlException)
						{
							// File exists, but is empty
							// No need to update the time zone info
						}
					}
				}
			}
		}
		#endregion
	}
}
