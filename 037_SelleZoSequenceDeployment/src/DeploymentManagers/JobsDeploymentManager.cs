/*
 * Moves job rows between a workflow's deployment package and the jobs table. Export collects the
 * job names of the workflow's job listener activities, fetches those jobs and stores them in the
 * package as one XML file with an embedded schema. On import, SelectImportItems copies that file
 * into an in-memory buffer. ImportJobs then reads the rows back into a DataTable, rewrites host
 * names through the job host mappings, and inserts or updates each row by its fldGuid. GetMappings
 * builds the initial host mapping list from the packaged jobs, and CreateDeploymentItemsList lists
 * all jobs as a single item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
	class JobsDeploymentManager : DeploymentManager
	{
		/// <summary>
		/// Used both to name the exported table and to name the table read on import, so the row
		/// element names written and expected in the file agree.
		/// </summary>
		const string JobsTableName = "tblJobs";
        /// <summary>
        /// Data source that GetMappings reads to learn which host names exist on the target system.
        /// </summary>
        static readonly Guid HostsTableDataSourceGuid = new Guid("578BFAA1-B813-4224-B8A4-473784EA514A");

		public JobsDeploymentManager(DeploymentService service)
			:base(service)
		{
		}

		/// <summary>
		/// Resets CountProcessedItems and raises started and completed events around ExportJobs. On
		/// any exception a completed event carrying Failure status and the error is raised before
		/// the exception is rethrown.
		/// </summary>
		internal override void Export(DeploymentPackage package, ExportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);

			CountProcessedItems = 0;

			try
			{
				OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ExportJobs(package, definition);
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success});
			}
			catch (Exception ex)
			{
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		private void ExportJobs(DeploymentPackage package, ExportDefinitions definition)
		{
			// Only job listener activities with a non-empty job name count; if the workflow has
			// none, no jobs file is added to the package.
			var jobNames =
				Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>()
					.GetWorkflow(definition.WorkflowId)
					.Activities.OfType<JobListenerActivity>()
					.Where(act => !string.IsNullOrEmpty(act.JobName))
					.Select(act => act.JobName);
			if (jobNames.Any())
			{
				var jobs = ((IDeploymentServiceInternal)Service).GetJobs(jobNames);
				// An empty result set adds no file; otherwise only the first table is written.
				if (jobs.Tables.Count > 0)
				{
					jobs.Tables[0].TableName = JobsTableName;
					using (var stream = new MemoryStream())
					{
						// WriteSchema embeds the column definitions, so ImportJobs and GetMappings
						// can load the rows into a DataTable that starts with no columns.
						jobs.Tables[0].WriteXml(stream, XmlWriteMode.WriteSchema);
						stream.Flush();
						// Rewinds so the package is handed the stream at the start of the written
						// XML.
						stream.Seek(0, SeekOrigin.Begin);
						package.AddFile(Rs.FileNameJobs, stream);
					}
				}
			}
		}

		/// <summary>
		/// Same event pattern as Export, wrapped around ImportJobs.
		/// </summary>
		internal override void Import(DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);
			CountProcessedItems = 0;

			try
			{

				OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ImportJobs(package, definition);
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
			}
			catch (Exception ex)
			{
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		private void ImportJobs(DeploymentPackage package, ImportDefinitions definition)
		{
			string fileName = Rs.FileNameJobs;
			// SelectImportItems writes the selected jobs XML, wrapped in a Jobs element, into this
			// buffer, which is then read back.
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter writerItems = XmlWriter.Create(memoryStream))
				{
					SelectImportItems(writerItems, package, definition);
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);

				if (memoryStream.Length > 0)
				{
					using (XmlReader reader = memoryStream.CreateSafeXmlReader())
					{
						// An XmlException ends the import of the remaining rows without an error;
						// rows already written stay written.
						try
						{
							reader.MoveToContent();
							// The node after the Jobs wrapper must be a NewDataSet element. An
							// empty wrapper (no jobs file, or jobs not selected) therefore imports
							// nothing.
							if (reader.Read() && reader.Name == "NewDataSet")
							{

								if (package.FileExists(fileName))
								{
									var tableDef = new DbTableDataSourceDefinition
									{
										TableName = JobsTableName,
										SchemaName = "dbo",
										UseDefaultConnection = true
									};

									var jobsTable = new DataTable(JobsTableName);

									// One parameter dictionary is reused for every row; keys the
									// packaged table has no column for are removed on the first
									// row and stay removed for the rest.
									var parameters = tableDef.CreateParametersDictionary();
									
									var identities = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
									var executor = (IDbTableDataSourceExecutor)tableDef.GetExecutor();

									jobsTable.ReadXml(reader);
									foreach (DataRow jobRow in jobsTable.Rows)
									{
										// Runs before the values are copied, so a mapped target
										// host replaces fldHostName in what is written.
										ApplyJobHostMappings(jobRow, definition.JobHostMappings);

										// fldGuid is kept out of the value parameters and passed
										// separately through identities as the row's identity.
										parameters.Remove("fldGuid");
										foreach (var key in parameters.Keys.ToArray())
										{
											if (jobsTable.Columns.Contains(key))
											{
												parameters[key] = jobRow[key];
											}
											else
											{
												parameters.Remove(key);
											}
										}
										identities["fldGuid"] = jobRow["fldGuid"];
										executor.ExecuteInsertOrUpdate(parameters, identities);
									}
								}
							}
						}
						catch (XmlException)
						{ } 
					}
				}
			}
		}

		/// <summary>
		/// Adds one Jobs section with a single object entry standing for all packaged jobs, with
		/// priority 100 and the remove flag false. Nothing is written when there is no jobs file.
		/// </summary>
		internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
		{
			if (package.FileExists(Rs.FileNameJobs))
			{
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementJobs);

                writer.WriteStartElement(Rs.XmlElementObject);
                writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementJobs);
                writer.WriteAttributeString(Rs.XmlAttributeId, Rs.XmlElementJobs);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementJobs);
                writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);

                writer.WriteEndElement();
                
                writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Opens a Jobs element and, if the package has a jobs file, copies that file inside it.
		/// With ObjectsXml set, the file is copied only when GetItemsToImport finds Jobs entries
		/// there; without ObjectsXml it is copied whenever it exists. The end tag is written when
		/// the caller disposes the writer.
		/// </summary>
		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("writer", writer);
			Guard.ArgumentNotNull("package", package);
			Guard.ArgumentNotNull("definition", definition);

			XmlDocument document = null;
            writer.WriteStartElement(Rs.XmlElementJobs);
			if (package.FileExists(Rs.FileNameJobs))
			{
				document = new XmlDocument();
				using (var reader = package.GetFileStream(Rs.FileNameJobs).CreateSafeXmlReader())
				{
					document.Load(reader);
				}
                if (!string.IsNullOrEmpty(definition.ObjectsXml) && document != null)
                {
                    XPathDocument xpDoc = null;

                    using (var reader = new StringReader(definition.ObjectsXml).CreateSafeXmlReader())
                    {
                        xpDoc = new XPathDocument(reader);
                    }

					var nodes = GetItemsToImport(xpDoc, Rs.XmlElementJobs);
					if (nodes.Count > 0)
					{
						document.WriteTo(writer);
					}
                    
                }
                else
                {
                    document.WriteTo(writer);
                }
			}
		}
		/// <summary>
		/// Sets fldHostName from the first mapping whose JobId equals the row's fldGuid and that
		/// names a target host. For example, a matching mapping with target "HostB" turns a row
		/// hosted on "HostA" into "HostB". Rows without such a mapping keep their packaged host.
		/// </summary>
		private void ApplyJobHostMappings(DataRow jobRow, JobHostMappingCollection jobHostMappings)
		{
			if (jobHostMappings != null && jobHostMappings.Count > 0)
			{
				var mapping = jobHostMappings.FirstOrDefault(m => m.JobId == (Guid)(jobRow["fldGuid"]) && !string.IsNullOrEmpty(m.TargetJobHostName));
				if (mapping != null)
				{
					jobRow["fldHostName"] = mapping.TargetJobHostName;
				}
			}
		}
		
		/// <summary>
		/// Returns one mapping per packaged job row. The result is empty when there is no jobs
		/// file, no rows, or when the hosts data source does not return exactly one table. A target
		/// host is filled in only when some hosts row has an fldName equal to the job's packaged
		/// host name; otherwise it stays as the constructor left it.
		/// </summary>
		internal JobHostMappingCollection GetMappings(DeploymentPackage package)
		{
			var mappings = new JobHostMappingCollection();
			if (package.FileExists(Rs.FileNameJobs))
			{
				var jobsTable = new DataTable(JobsTableName);
				using (var reader = package.GetFileStream(Rs.FileNameJobs).CreateSafeXmlReader())
				{
					jobsTable.ReadXml(reader);
				}

				if (jobsTable.Rows.Count > 0)
				{
					var dataset = Service.Engine.GetService<IWorkflowDefinitionService>().DataManager.GetData(HostsTableDataSourceGuid);
					if (dataset.Tables.Count == 1)
					{
						foreach (DataRow jobRow in jobsTable.Rows)
						{
							var mapping = new JobHostMapping((Guid)jobRow["fldGuid"], (string)jobRow["fldName"], (string)jobRow["fldHostName"]);
							if (dataset.Tables[0].AsEnumerable().Any(r => (string)r["fldName"] == mapping.SourceJobHostName))
							{
								mapping.TargetJobHostName = mapping.SourceJobHostName;
							}

							mappings.Add(mapping);
						}
					}
				}
			}

			return mappings;
		}
	}
}
