/*
 * Exports the external files recorded for a workflow into a deployment package and imports them
 * back under the shared resources folder. Export queries the data source loaded in Init for the
 * workflow's file rows. It adds each file as a package part under a folder derived from the file's
 * path, and stores an XML index holding the original path, description and package path.
 * CreateDeploymentItemsList turns that index into a selection list. At import, SelectImportItems
 * keeps only the selected entries and adds keep and overwrite flags to them. ImportExternalFiles
 * then reads that filtered list, extracts each file and rejects any destination outside the shared
 * folder. The processed-item count is reset on each Export or Import call and increased once per
 * file handled.
 */
namespace SelleZo.Sequence.Deployment
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.XPath;
	using System.Xml.Schema;
	using System.Collections.Generic;
	using System.Data;
	using Engine = SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Deployment.Utility;
	using SelleZo.Sequence.Utility;

	internal class ExternalFilesDeploymentManager : DeploymentManager
	{
		/// <summary>
		/// Set by Init and used by GetExternalObjects. It is null when the definition found is not
		/// a DbPredefinedDataSourceDefinition.
		/// </summary>
		private DbPredefinedDataSourceDefinition extraObjectsDataSource;

		#region Constructors

		internal ExternalFilesDeploymentManager(DeploymentService service)
			: base(service)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets the count and wraps ExportExternalFiles in started and completed events. On any
		/// error it raises a completed event with Failure and the exception, then rethrows.
		/// </summary>
		internal override void Export(DeploymentPackage package, ExportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);
			CountProcessedItems = 0;

			try
			{
				OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ExportExternalFiles(package, definition);
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
			}
			catch (Exception ex)
			{
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		/// <summary>
		/// Mirrors Export: the count is reset on each call, and failures are reported and then
		/// rethrown.
		/// </summary>
		internal override void Import(DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);
			CountProcessedItems = 0;

			try
			{
				OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ImportExternalFiles(package, definition);
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
			}
			catch (Exception ex)
			{
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		/// <summary>
		/// Builds the selection list offered for import from the package's external-files index.
		/// </summary>
		internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
		{
			CreateExternalFilesItemsList(writer, package);
		}

		#endregion

		#region Protected Methods

		protected override void Init()
		{
			base.Init();			
			// The data source is looked up by a fixed id through the workflow definition service.
			extraObjectsDataSource = Service.Engine.GetServiceWithCheck<Engine.IWorkflowDefinitionService>()
				.DataManager.GetDataSourceDefinition(Guid.Parse("4268360B-455C-4b12-A80E-DBE4AA83E3C1")) as DbPredefinedDataSourceDefinition;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Writes one Section element. For each entry in the package index it writes a File object
		/// whose id and name are the entry's originalPath, with two child options: keep-existing
		/// marked Remove=True and overwrite-existing marked Remove=False. SelectImportItems later
		/// inverts these Remove flags, so by default an imported file is set to overwrite. If the
		/// package has no index, the section is written empty.
		/// </summary>
		private void CreateExternalFilesItemsList(XmlWriter writer, DeploymentPackage package)
		{
			writer.WriteStartElement(Rs.XmlElementSection);
			writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementExternalFileObjects);
			if (package.FileExists(Rs.FileNameExternalFiles))
			{
				XPathNavigator externalFilesNode = null;
				var externalFiles = package.GetFileStream(Rs.FileNameExternalFiles);
				using (var xr = XmlReaderUtil.CreateSafeXmlReader(externalFiles))
				{
					externalFilesNode = new XPathDocument(xr).CreateNavigator();
				}

				// Every child element of the index root is listed, whatever its name.
				XPathNodeIterator selectedFilesIt = externalFilesNode.Select(string.Format("/{0}/*", Rs.XmlElementExternalFileObjects));
				while (selectedFilesIt.MoveNext())
				{
					writer.WriteStartElement(Rs.XmlElementObject);

					writer.WriteAttributeString(Rs.XmlAttributeType, "File");
					writer.WriteAttributeString(Rs.XmlAttributeId, selectedFilesIt.Current.GetAttribute("originalPath", string.Empty));
					writer.WriteAttributeString(Rs.XmlAttributeName, selectedFilesIt.Current.GetAttribute("originalPath", string.Empty));
					writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
					writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);

					writer.WriteStartElement(Rs.XmlElementObject);
					writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeKeepExistingFile);
					writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
					writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.TrueString);
					writer.WriteEndElement();

					writer.WriteStartElement(Rs.XmlElementObject);
					writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlAttributeOverwiteExistingFile);
					writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
					writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
					writer.WriteEndElement();

					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the output of SelectImportItems into memory, then reads that filtered list back
		/// and extracts each file. The writer is disposed before reading so that its output is
		/// flushed to the stream.
		/// </summary>
		private void ImportExternalFiles(DeploymentPackage package, ImportDefinitions definition)
		{
			using (var memoryStream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(memoryStream))
				{
					SelectImportItems(writer, package, definition);
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);
				
				if (memoryStream.Length > 0)	// empty stream means nothing to import
				{
					using (var xr = XmlReaderUtil.CreateSafeXmlReader(memoryStream))
					{
						// An XmlException anywhere in loading or in the loop is swallowed, so any
						// remaining entries are not imported and no error is reported.
						try
						{
							XDocument xmlDocument = XDocument.Load(xr);

							// Spaces are removed to match the attribute name that
							// SelectImportItems created from the same resource string.
							var overwriteString = Rs.XmlAttributeOverwiteExistingFile.Replace(" ", string.Empty);

							foreach (var file in xmlDocument.Elements().Elements("ExternalFileObject"))
							{
								var packagePath = file.Attribute("packagePath").Value;
								// The destination is plain concatenation, so originalPath is taken
								// as relative to the shared resources folder. The check below
								// rejects any result that resolves outside that folder, for
								// example one built from "..\x.txt".
								var destinationPath = definition.SharedResorcesPath + file.Attribute("originalPath").Value;
								if (!IsInsideFolder(definition.SharedResorcesPath, destinationPath))
								{
									throw new InvalidOperationException(string.Format("The external file path {0} is outside the shared resources folder.", destinationPath));
								}

								var overwrite = false;
								// A value that fails to parse leaves overwrite false.
								bool.TryParse(file.Attribute(overwriteString).Value, out overwrite);

								// A file is extracted when the destination does not exist, when
								// this entry was marked for overwrite, or when the definition
								// overwrites all files; otherwise a skip message is reported with
								// Success status.
								if (!File.Exists(destinationPath) || overwrite || definition.OverwriteExistingFiles)
								{
									this.ExtractFileFromPackage(package, packagePath, destinationPath, definition);
								}
								else
								{
									OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Importing external file {0} to {1} was skipped because the file already exists in its destination and it was not selected to be overwritten.", packagePath, destinationPath) });
								}
							}
						}
						catch (XmlException)
						{
							// do nothing
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes one index element per file row and adds that file from the shared resources
		/// folder into the package, then stores the index itself as Rs.FileNameExternalFiles. A
		/// failure on any file is reported and rethrown, which ends the export before the index is
		/// added.
		/// </summary>
		private void ExportExternalFiles(DeploymentPackage package, ExportDefinitions definition)
		{
			var files = new DataTable("External Files Objects");
			var filesTable = this.GetExternalObjects(ExternalObjectType.File, definition.WorkflowId).AsEnumerable();

			using (var memoryStream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(memoryStream))
				{
					writer.WriteStartElement(Rs.XmlElementExternalFileObjects);

					foreach (DataRow row in filesTable)
					{
						var filename = row.Field<String>("fldName");
						var sourceFile = row.Field<String>("fldPath");

						try
						{
							OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = sourceFile, Definition = definition, ItemType = Rs.XmlElementExternalFileObject });

							var onlyfilename = Path.GetFileName(sourceFile);
							// The package folder is the export folder prefix plus the source's
							// directory. For sourceFile "docs\a.txt", the string
							// "<prefix>docs\a.txt" loses "a.txt" and then its trailing backslash,
							// giving "<prefix>docs".
							string destinationFile = string.Format("{0}{1}", Rs.ExternalFilesFolder, sourceFile).Replace(onlyfilename, "").Trim('\\');

							writer.WriteStartElement(Rs.XmlElementExternalFileObject);
							writer.WriteAttributeString("originalPath", sourceFile);
							writer.WriteAttributeString("description", row.Field<String>("fldDescription"));
							writer.WriteAttributeString("packagePath", destinationFile);

							writer.WriteEndElement();

							package.AddFile(string.Format("{0}{1}", definition.SharedResorcesPath, sourceFile), destinationFile);

							// Counted only after the file is in the package.
							CountProcessedItems++;

							OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = sourceFile, Definition = definition, ItemType = Rs.XmlElementExternalFileObject });
						}
						catch (Exception ex)
						{
							OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = sourceFile, Definition = definition, ItemType = Rs.XmlElementExternalFileObject, Error = ex });
							throw;
						}
					}

					writer.WriteEndElement();
				}

				// add the xml report
				memoryStream.Flush();
				// Rewound because AddFile copies from the stream's current position.
				memoryStream.Seek(0, SeekOrigin.Begin);
				package.AddFile(Rs.FileNameExternalFiles, memoryStream);
			}
		}

		/// <summary>
		/// Resolves both paths with Path.GetFullPath and compares them as case-insensitive
		/// prefixes. A separator is appended to the root so that "C:\Shared2\a" is not taken as
		/// inside "C:\Shared". An empty base folder means the current directory.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}

			var fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Wraps packagePath in slashes. DeploymentPackage.ExtractFile appends the destination's
		/// file name, so it looks up the same part name the export created. Success increments the
		/// count; failure is reported with the error and rethrown.
		/// </summary>
		private void ExtractFileFromPackage(DeploymentPackage package, string sourcePath, string destinationPath, ImportDefinitions definition)
		{
			try
			{
				OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = destinationPath, Definition = definition, ItemType = Rs.XmlElementExternalFileObject });
				
				package.ExtractFile(string.Format("/{0}/", sourcePath), destinationPath);
				this.CountProcessedItems++;

				OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { ItemName = destinationPath, Definition = definition, ItemType = Rs.XmlElementExternalFileObject });
			}
			catch (Exception ex)
			{
				OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure) { ItemName = destinationPath, Definition = definition, ItemType = Rs.XmlElementExternalFileObject, Error = ex });
				throw;
			}
		}

		/// <summary>
		/// Loads the rows filtered by workflow id and object type; ExportExternalFiles reads the
		/// fldName, fldPath and fldDescription columns.
		/// </summary>
		private DataTable GetExternalObjects(ExternalObjectType externalObjectType, Guid workflowId)
		{
			var executor = this.extraObjectsDataSource.GetExecutor() as IDbTableDataSourceExecutor;
			var parameters = new Dictionary<String, Object>();
			var dataTable = new DataTable();

			parameters.Add("fldTWfGuid", workflowId);
			parameters.Add("fldType", externalObjectType);

			executor.LoadDataTable(dataTable, parameters);

			return dataTable;
		}

		/// <summary>
		/// Copies from the package index only the entries whose originalPath matches an id in
		/// definition.ObjectsXml, adding keep and overwrite attributes to each. With no ObjectsXml
		/// or no index, only an empty root element is written, so ImportExternalFiles finds nothing
		/// to extract.
		/// </summary>
		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("writer", writer);
			Guard.ArgumentNotNull("package", package);
			Guard.ArgumentNotNull("definition", definition);
			XmlDocument allObjectsXml = null;

			writer.WriteStartElement(Rs.XmlElementExternalFileObjects);

			if (package.FileExists(Rs.FileNameExternalFiles))
			{
				allObjectsXml = new XmlDocument();
				using (var xr = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalFiles)))
				{
					allObjectsXml.Load(xr);
				}

				if (!string.IsNullOrEmpty(definition.ObjectsXml) && allObjectsXml != null)
				{
					XPathNavigator allObjectsNode = allObjectsXml.CreateNavigator();
					XPathDocument objectsXmlDoc = null;
					using (var xr = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
					{
						objectsXmlDoc = new XPathDocument(xr);
					}
					XPathNodeIterator itemsIterator = GetItemsToImport(objectsXmlDoc, Rs.XmlElementExternalFileObjects);
					while (itemsIterator.MoveNext())
					{
						// The id is inserted into the XPath as a quoted literal built by
						// ToXPathLiteral, so quote characters in the id are kept intact.
						XPathNavigator newObject = allObjectsNode.SelectSingleNode(string.Format("/{0}/*[@{1} = {2}]", Rs.XmlElementExternalFileObjects, Rs.XmlAttributeOriginalPath, ToXPathLiteral(itemsIterator.Current.GetAttribute(Rs.XmlAttributeId, string.Empty))));
						if (newObject != null)
						{
							// An XmlDocument navigator can edit, so the attributes are added to
							// the loaded copy of the index, not to the package.
							if (newObject.CanEdit)
							{
								XPathNodeIterator importNodeChildren = itemsIterator.Current.SelectChildren(XPathNodeType.Element);

								Dictionary<string, bool> childNodesDictionary = new Dictionary<string, bool>();
								GetAttributes(importNodeChildren, childNodesDictionary);

								bool attributeBool = false;
								string keepKey = Rs.XmlAttributeKeepExistingFile.Replace(" ", string.Empty);
								string overwriteKey = Rs.XmlAttributeOverwiteExistingFile.Replace(" ", string.Empty);

								// Each attribute is the inverse of the matching child's Remove
								// flag; a missing child makes keep False and overwrite True. For
								// example, the default list (keep Remove=True, overwrite
								// Remove=False) gives keep False and overwrite True.
								newObject.CreateAttribute(string.Empty, keepKey, string.Empty, childNodesDictionary.TryGetValue(keepKey, out attributeBool) ? (!attributeBool).ToString() : bool.FalseString);
								newObject.CreateAttribute(string.Empty, overwriteKey, string.Empty, childNodesDictionary.TryGetValue(overwriteKey, out attributeBool) ? (!attributeBool).ToString() : bool.TrueString);
							}

							// The matched element, with any added attributes, is copied to the
							// output.
							newObject.WriteSubtree(writer);
						}
					}
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns the value as an XPath string literal, using concat when it holds both quote kinds.
		/// </summary>
		private static string ToXPathLiteral(string value)
		{
			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}

			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}

			// For a'b"c this gives concat('a',"'",'b"c'). Each single quote closes the current
			// literal, is emitted as a double-quoted literal, and a new single-quoted literal
			// opens.
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Maps each child option to its Remove flag. The key is the option's type attribute or,
		/// when that is empty, its name without spaces. A duplicate key makes Add throw, and a
		/// missing or non-boolean Remove value makes bool.Parse throw.
		/// </summary>
		private void GetAttributes(XPathNodeIterator importNodeChildren, Dictionary<string, bool> dbObjectsAttributes)
		{
			while (importNodeChildren.MoveNext())
			{ 				
				string key = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeType, string.Empty);
				if (key == string.Empty)
				{
					key = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeName, string.Empty).Replace(" ", string.Empty);
				}

				string value = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeRemove, string.Empty);

				dbObjectsAttributes.Add(key, bool.Parse(value));
			}
		}
		#endregion
	}
}
