/*
 * Imports entity data models from a deployment package. User models and external models are each
 * filtered against the selection XML in the import definition, copied into an in-memory XML
 * document, deserialized and queued as import infos. Structure changes for all queued models go to
 * the data model service in one call. After that, table rows for models flagged for data are
 * loaded from per-table XML files in the package into the configured database. Progress and
 * failures are reported through the base class's started, importing, imported and completed
 * events.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.Data;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
	internal sealed class DataModelsDataStreamDeploymentManager : DeploymentManager
	{
		private const string MetadataNamespace = "http://vendor.example/sequence/2008/03/metadata";
		private const string DataModelingNamespace = "http://vendor.example/sequence/2010/11/data/modeling";
		/// <summary>
		/// Package-relative folder holding one XML file per table, named after the table;
		/// ImportTableData reads these files.
		/// </summary>
		private const string FieldDataLocation = "FieldsData\\";
		/// <summary>
		/// Column used as the row key. Each inserted row first deletes any existing row with the
		/// same value in this column, and the key's parameter keeps this name instead of a
		/// positional one.
		/// </summary>
		private const string KeyFieldName = "fldId";

		internal DataModelsDataStreamDeploymentManager(DataStreamDeploymentService service)
		  : base(service)
		{
		}

		#region Export
		internal override void Export(DeploymentPackage package, DataStreamExportDefinition definition)
		{
		}
		#endregion

		#region Import
		/// <summary>
		/// Reports the start, runs the whole model import, then reports completion with the
		/// processed count. Any exception is reported as a failed completion carrying the error and
		/// is then rethrown, so callers still see it.
		/// </summary>
		internal override void Import(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(package), package);
			Guard.ArgumentNotNull(nameof(definition), definition);

			try
			{
				OnImportStarted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = this.CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});

				ImportDataModels(package, definition);

				OnImportCompleted(new DeploymentProcessManagerEventArgs()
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
				throw;
			}
		}

		internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, DataStreamImportType importType)
		{
		}

		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
		}

		/// <summary>
		/// Wraps the selected user models in one root element so ImportUserDataModels can load the
		/// result as a single XML document.
		/// </summary>
		private void SelectImportUserDataModelItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(writer), writer);
			Guard.ArgumentNotNull(nameof(package), package);
			Guard.ArgumentNotNull(nameof(definition), definition);

			writer.WriteStartElement(Rs.XmlElementUserDataModels);
			SelectUserDataModels(writer, package, definition);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads the package's user model file and writes out only the models named in the
		/// definition's selection XML, each annotated with the flags that ImportUserDataModels
		/// reads later. When ObjectsXml is null or empty nothing is written, and the caller's root
		/// element stays empty.
		/// </summary>
		private void SelectUserDataModels(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
			XmlDocument xmlDocument = null;

			// If the file is absent, the error helper is called; should control return, the
			// document stays null and the selection below is skipped.
			if (package.FileExists(Rs.FileNameUserDataModels))
			{
				xmlDocument = new XmlDocument();
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameUserDataModels)))
				{
					xmlDocument.Load(reader);
				}
			}
			else
			{
				DeploymentThrowUtil.DeploymentException(string.Format(CultureInfo.CurrentCulture, "The file {0} is not found", Rs.FileNameUserDataModels));
			}

			if (!string.IsNullOrEmpty(definition.ObjectsXml) && xmlDocument != null)
			{
				XPathNavigator xpathNavigator = xmlDocument.CreateNavigator();
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xpathNavigator.NameTable);
				namespaceManager.AddNamespace("metadata", MetadataNamespace);

				XPathDocument importDoc = null;
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
				{
					importDoc = new XPathDocument(reader);
				}

				XPathNodeIterator importItems = GetItemsToImport(importDoc, Rs.XmlElementUserDataModels);
				XPathNodeIterator exportItems = xpathNavigator.Select(string.Format(CultureInfo.InvariantCulture, "/{0}/metadata:{1}", Rs.XmlElementUserDataModels, Rs.XmlElementEntityModelWorkspaceDataModel), namespaceManager);

				// First pass over every model in the file. A malformed fragment throws here,
				// before any model is written. The model's namespace text is copied onto its
				// element as an attribute, so the second pass can look models up by it.
				while (exportItems.MoveNext())
				{
					XPathNavigator dataNode = exportItems.Current.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "./metadata:{0}", Rs.XmlElementEntityModelFragment), namespaceManager);
					string dataModelNamespace = exportItems.Current.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "./metadata:{0}", Rs.XmlElementEntityModelNamespace), namespaceManager).Value;

					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(dataNode.Value.Trim())))
					{
						// to detect unreadable XML
						XDocument.Load(reader, LoadOptions.PreserveWhitespace);
					}

					if (exportItems.Current.CanEdit)
					{
						exportItems.Current.CreateAttribute(string.Empty, Rs.XmlAttributeNamespace, string.Empty, dataModelNamespace);
					}
				}

				// Second pass: for each selected item, the file's model whose namespace attribute
				// equals the item's Name is looked up. Unmatched names are skipped silently, and a
				// name that matches several models yields only the first.
				while (importItems.MoveNext())
				{
					XPathNavigator exportItem = xpathNavigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/{0}/*[@{1} = \"{2}\"]", Rs.XmlElementUserDataModels, Rs.XmlAttributeNamespace, importItems.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)), namespaceManager);

					if (exportItem != null)
					{
						if (exportItem.CanEdit)
						{
							XPathNodeIterator importNodeChildren = importItems.Current.SelectChildren(XPathNodeType.Element);
							Dictionary<string, bool> dbObjectsAttributes = new Dictionary<string, bool>();
							// Collects the selection's child options as key to Remove flag. Each
							// written attribute is the negation of that flag, with a default when
							// the option is absent. Example: a child with Type "Structure" and
							// Remove "false" gives Structure="True", while missing Data and
							// Overwrite options give Data="False" and Overwrite="False".
							GetAttributes(importNodeChildren, dbObjectsAttributes);

							Boolean value = false;

							// The incremental-only option is keyed without spaces, matching how
							// GetAttributes strips spaces from Name-based keys.
							string schemeAttribute = Rs.XmlAttributeIncrementalOnly.Replace(" ", string.Empty);

							exportItem.CreateAttribute(string.Empty, Rs.XmlAttributeStructure, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeStructure, out value) ? (!value).ToString() : bool.TrueString);
							exportItem.CreateAttribute(string.Empty, Rs.XmlAttributeData, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeData, out value) ? (!value).ToString() : bool.FalseString);
							exportItem.CreateAttribute(string.Empty, schemeAttribute, string.Empty, dbObjectsAttributes.TryGetValue(schemeAttribute, out value) ? (!value).ToString() : bool.TrueString);
							exportItem.CreateAttribute(string.Empty, Rs.XmlAttributeOverwrite, string.Empty, dbObjectsAttributes.TryGetValue(Rs.XmlAttributeOverwrite, out value) ? (!value).ToString() : bool.FalseString);
						}
						// The model is written even when its navigator is read-only; in that case
						// it carries no flags.
						exportItem.WriteSubtree(writer);
					}
				}
			}
		}

		private void SelectImportExternalDataModelItems(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
			Guard.ArgumentNotNull(nameof(writer), writer);
			Guard.ArgumentNotNull(nameof(package), package);
			Guard.ArgumentNotNull(nameof(definition), definition);

			writer.WriteStartElement(Rs.XmlElementExternalDataModels);
			SelectExternalDataModels(writer, package, definition);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Same selection as for user models, except that the namespace comes from inside the model
		/// fragment and no import flags are added. External models are later queued as
		/// structure-only in any case.
		/// </summary>
		private void SelectExternalDataModels(XmlWriter writer, DeploymentPackage package, DataStreamImportDefinition definition)
		{
			XmlDocument xmlDocument = null;

			if (package.FileExists(Rs.FileNameExternalDataModels))
			{
				xmlDocument = new XmlDocument();
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameExternalDataModels)))
				{
					xmlDocument.Load(reader);
				}
			}
			else
			{
				DeploymentThrowUtil.DeploymentException(string.Format(CultureInfo.CurrentCulture, "The file {0} is not found", Rs.FileNameExternalDataModels));
			}

			if (!string.IsNullOrEmpty(definition.ObjectsXml) && xmlDocument != null)
			{
				XPathNavigator xpathNavigator = xmlDocument.CreateNavigator();
				XNamespace fileDataModelNamespace = DataModelingNamespace;
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xpathNavigator.NameTable);
				namespaceManager.AddNamespace("metadata", MetadataNamespace);

				XPathDocument importDoc = null;
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
				{
					importDoc = new XPathDocument(reader);
				}

				XPathNodeIterator importItems = GetItemsToImport(importDoc, Rs.XmlElementExternalDataModels);
				XPathNodeIterator exportItems = xpathNavigator.Select(string.Format(CultureInfo.InvariantCulture, "/{0}/metadata:{1}", Rs.XmlElementExternalDataModels, Rs.XmlElementEntityModelWorkspaceDataModel), namespaceManager);

				// Here the parsed fragment is kept: the namespace attribute is taken from the
				// Namespace attribute of its EntityContainer element in the data modeling
				// namespace.
				while (exportItems.MoveNext())
				{
					XPathNavigator dataNode = exportItems.Current.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "./metadata:{0}", Rs.XmlElementEntityModelFragment), namespaceManager);
					XDocument doc = null;

					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(dataNode.Value.Trim())))
					{
						// to detect unreadable XML
						doc = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
					}

					if (exportItems.Current.CanEdit)
					{
						exportItems.Current.CreateAttribute(string.Empty, Rs.XmlAttributeNamespace, string.Empty, doc.Root.Element(fileDataModelNamespace + Rs.XmlElementEntityContainer).Attribute((XName)Rs.XmlAttributeNamespace).Value);
					}
				}

				while (importItems.MoveNext())
				{
					// External models are matched by the text of their namespace child element,
					// not by the attribute added in the first pass.
					XPathNavigator exportItem = xpathNavigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/{0}/metadata:{1}[metadata:{2} = \"{3}\"]", Rs.XmlElementExternalDataModels, Rs.XmlElementEntityModelWorkspaceDataModel, Rs.XmlElementEntityModelNamespace, importItems.Current.GetAttribute(Rs.XmlAttributeName, string.Empty)), namespaceManager);

					if (exportItem != null)
					{
						exportItem.WriteSubtree(writer);
					}
				}
			}
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// User and external model infos are gathered first, then every structure change goes to
		/// ModifyDataModels in one call. Table rows are loaded only after that call returns. Only
		/// user models can request data, because external infos are created with ImportData false.
		/// </summary>
		private void ImportDataModels(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			IEntityDataModelService dataModelService = Service.Engine.GetService<IEntityDataModelService>();
			IEntityModelWorkspace workspace = Service.Engine.GetService<IEntityModelWorkspace>();

			var items = ImportUserDataModels(package, definition);
			items.AddRange(ImportExternalDataModels(package, definition));

			dataModelService.ModifyDataModels(items.Where(info => info.ImportStructure).Select(info => info.DataModel));

			foreach (var info in items.Where(info => info.ImportData))
			{
				ImportDataModelData(info.DataModel, workspace, package, info.Overwrite);
			}
		}

		/// <summary>
		/// Writes the filtered selection into a memory stream and reads it back. Each model element
		/// becomes an import info carrying the Structure, Data and Overwrite flags written by
		/// SelectUserDataModels.
		/// </summary>
		private List<EntityDataModelImportInfo> ImportUserDataModels(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			var dataModelSerializer = new EntityModelWorkspaceService.DataModelSerializer();
			EntityNamespace currentItemName = null;
			List<EntityDataModelImportInfo> dataModelsImportInfo = new List<EntityDataModelImportInfo>();

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(memoryStream))
				{
					SelectImportUserDataModelItems(writer, package, definition);
				}

				// Disposing the writer has already flushed its output into the stream, which stays
				// open; rewinding lets the reader parse what was written from the start.
				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);

				try
				{
					XNamespace fileDataModelNamespace = MetadataNamespace;

					XDocument xdoc = null;
					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(memoryStream))
					{
						 xdoc = XDocument.Load(reader);
					}

					foreach (XElement modelNode in xdoc.Root.Elements(fileDataModelNamespace + Rs.XmlElementEntityModelWorkspaceDataModel))
					{
						// This is the namespace attribute added during selection; it also
						// overrides the namespace on the deserialized model.
						currentItemName = (EntityNamespace)modelNode.Attribute((XName)Rs.XmlAttributeNamespace).Value;

						var dataModel = dataModelSerializer.Deserialize(modelNode.ToString());

						bool importStructure = false;
						bool importData = false;
						bool overwrite = false;
						dataModel.EntityModelNamespace = currentItemName;

						// TryParse leaves a flag false when its text is not a boolean, so an
						// unreadable value means the step is skipped rather than failed.
						bool.TryParse(modelNode.Attribute((XName)Rs.XmlAttributeStructure).Value, out importStructure);
						bool.TryParse(modelNode.Attribute((XName)Rs.XmlAttributeData).Value, out importData);
						bool.TryParse(modelNode.Attribute((XName)Rs.XmlAttributeOverwrite).Value, out overwrite);

						OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
						{
							CustomMessage = string.Format(CultureInfo.CurrentCulture, "Preparing UserDataModel {0} for import.", currentItemName)
						});

						EntityDataModelImportInfo info = new EntityDataModelImportInfo(dataModel, importStructure, importData, overwrite);
						dataModelsImportInfo.Add(info);

						OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
						{
							CustomMessage = string.Format(CultureInfo.CurrentCulture, "UserDataModel {0} is ready for import.", currentItemName)
						});
					}
				}
				catch (Exception ex)
				{
					// The failure names the last model reached, or null if loading failed before
					// the first one; the error is rethrown after it is reported.
					OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
					{
						ItemName = currentItemName,
						Definition = definition,
						ItemType = "UserDataModel",
						Error = ex
					});
					throw;
				}
			}

			return dataModelsImportInfo;
		}

		/// <summary>
		/// Finds the model's default-container data sources that wrap database tables and imports
		/// each table's rows in turn. Each table is bracketed by importing and imported events
		/// under the manager's current Definition.
		/// </summary>
		private void ImportDataModelData(EntityDataModel dataModel, IEntityModelWorkspace workspace, DeploymentPackage package, bool overwrite)
		{
			var dataSources =
				dataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.DataSources
					.Select(ds => ds.UnderlinedDataSource)
					.OfType<DbTableDataSourceDefinition>();

			foreach (var table in dataSources)
			{
				OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
				{
					ItemName = table.TableName,
					Definition = this.Definition,
					ItemType = "TableData"
				});

				ImportTableData(table, package, overwrite);

				OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
				{
					ItemName = table.TableName,
					Definition = this.Definition,
					ItemType = "TableData"
				});
			}
		}

		/// <summary>
		/// Mirrors ImportUserDataModels, except that every external model is queued with structure
		/// import on and with data import and overwrite off.
		/// </summary>
		private List<EntityDataModelImportInfo> ImportExternalDataModels(DeploymentPackage package, DataStreamImportDefinition definition)
		{
			var dataModelSerializer = new EntityModelWorkspaceService.DataModelSerializer();
			EntityNamespace currentItemName = null;
			List<EntityDataModelImportInfo> dataModelsImportInfo = new List<EntityDataModelImportInfo>();

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(memoryStream))
				{
					SelectImportExternalDataModelItems(writer, package, definition);
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);
				try
				{
					XNamespace fileDataModelNamespace = MetadataNamespace;

					XDocument xdoc = null;
					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(memoryStream))
					{
						xdoc = XDocument.Load(reader);
					}

					foreach (XElement modelNode in xdoc.Root.Elements(fileDataModelNamespace + Rs.XmlElementEntityModelWorkspaceDataModel))
					{
						currentItemName = (EntityNamespace)modelNode.Attribute((XName)Rs.XmlAttributeNamespace).Value;

						var dataModel = dataModelSerializer.Deserialize(modelNode.ToString());

						OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
						{
							CustomMessage = string.Format(CultureInfo.CurrentCulture, "Preparing ExternalDataModel {0} for import.", currentItemName)
						});

						EntityDataModelImportInfo info = new EntityDataModelImportInfo(dataModel, true, false, false);
						dataModelsImportInfo.Add(info);

						OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
						{
							CustomMessage = string.Format(CultureInfo.CurrentCulture, "ExternalDataModel {0} is ready for import.", currentItemName)
						});
					}
				}
				catch (Exception ex)
				{
					OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Failure)
					{
						ItemName = currentItemName,
						Definition = definition,
						ItemType = "ExternalDataModel",
						Error = ex
					});
					throw;
				}
			}

			return dataModelsImportInfo;
		}

		/// <summary>
		/// Loads FieldsData\&lt;table&gt;.xml into a DataTable and inserts its rows; if the file is
		/// missing, the table is left untouched.
		/// </summary>
		private void ImportTableData(DbTableDataSourceDefinition ds, DeploymentPackage package, bool overwrite)
		{
			if (package.FileExists(FieldDataLocation + ds.TableName + ".xml"))
			{
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(FieldDataLocation + ds.TableName + ".xml")))
				{
					//import data
					var table = new System.Data.DataTable(ds.TableName);
					// Rows read this way are in the Added state, which is what makes
					// adapter.Update below run InsertCommand for each of them.
					table.ReadXml(reader);

					string tableName = EscapeIdentifier(ds.TableName);

					var provider = DataProviderFactory.Create(ConfigUtil.GetDatabase().Provider, ConfigUtil.GetDatabase().ConnectionString);
					var command = provider.CreateCommandByCommandType(System.Data.CommandType.Text, string.Empty);
					// IDENT_CURRENT yields NULL for a table without an identity column, and ISNULL
					// turns that into -1. The name is bracket-escaped and then quote-escaped
					// because it sits inside a string literal: table O'A]B becomes '[O''A]]B]'.
					command.CommandText = string.Format(CultureInfo.InvariantCulture, "SELECT ISNULL(IDENT_CURRENT ('[{0}]'), -1)", EscapeLiteral(tableName));
					var identity = Convert.ToInt32(provider.ExecuteScalar(command));
					command.Parameters.Clear();

					// With an identity column, explicit key values from the file can only be
					// inserted while IDENTITY_INSERT is on; it is turned off again after the
					// update.
					if (identity != -1)
					{
						command.CommandText = string.Format(CultureInfo.InvariantCulture, "SET IDENTITY_INSERT [{0}] ON", tableName);
						provider.ExecuteNonQuery(command);
					}

					// Overwrite empties the table first. Without it, matching rows are still
					// replaced one by one by the key-based delete in the insert command.
					if (overwrite)
					{
						command.CommandText = string.Format(CultureInfo.InvariantCulture, "DELETE FROM [{0}]", tableName);
						provider.ExecuteNonQuery(command);
					}

					var adapter = provider.GetDataAdapter();
					// The same command object is reused as the insert command, so its earlier
					// statements are replaced by the text and parameters set below.
					adapter.InsertCommand = command;
					Dictionary<string, System.Data.DbType> fields = new Dictionary<string, System.Data.DbType>();

					foreach (System.Data.DataColumn column in table.Columns)
					{
						fields.Add(column.ColumnName, column.DataType.ToDbType());
					}

					// Parameter names are positional except for the key column. Example: columns
					// fldId, Name, Value give fldId, p1, p2 and "... WHERE [fldId] = @fldId;
					// INSERT INTO [T] ([fldId],[Name],[Value]) VALUES (@fldId,@p1,@p2)". Because
					// the delete always references @fldId, the file must contain a fldId column.
					string[] parameterNames = fields.Keys
						.Select((key, i) => string.Equals(key, KeyFieldName, StringComparison.OrdinalIgnoreCase) ? KeyFieldName : "p" + i.ToString(CultureInfo.InvariantCulture))
						.ToArray();

					//Utilize DELETE query to support cases where either overwrt is true or incremental only insert.
					adapter.InsertCommand.CommandText = string.Format(CultureInfo.InvariantCulture,
						"DELETE FROM [{0}] WHERE [{1}] = @{1};\n " +
						"INSERT INTO [{0}] ([{2}]) VALUES (@{3})",
						tableName,
						KeyFieldName,
						string.Join("],[", fields.Keys.Select(key => EscapeIdentifier(key)).ToArray()),
						string.Join(",@", parameterNames));

					int parameterIndex = 0;
					foreach (var field in fields)
					{
						// Each parameter is bound to its column through SourceColumn, so the
						// adapter fills it from every row in turn.
						var parameter = provider.CreateInParameter(parameterNames[parameterIndex++], field.Value, -1, DBNull.Value);
						parameter.SourceColumn = field.Key;
						adapter.InsertCommand.Parameters.Add(parameter);
					}

					adapter.Update(table);

					// Clearing the insert parameters keeps them from being sent with the
					// IDENTITY_INSERT OFF statement.
					command.Parameters.Clear();

					if (identity != -1)
					{
						command.CommandText = string.Format(CultureInfo.InvariantCulture, "SET IDENTITY_INSERT [{0}] OFF", tableName);
						provider.ExecuteNonQuery(command);
					}
				}
			}
		}

		/// <summary>
		/// Doubles closing brackets so a name stays a single bracket-quoted identifier; for
		/// example, a]b becomes a]]b. Null is returned unchanged.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Doubles single quotes for use inside a SQL string literal; null is returned unchanged.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Flattens the selection's option elements into key to Remove flag pairs. The key is the
		/// Type attribute, or the Name attribute with spaces removed when Type is absent or empty.
		/// The Data option's children are read recursively into the same dictionary, so all options
		/// share one key space. A Remove value other than true or false throws FormatException, and
		/// a repeated key throws ArgumentException.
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

				string boolVal = importNodeChildren.Current.GetAttribute(Rs.XmlAttributeRemove, string.Empty);
				dbObjectsAttributes.Add(key, bool.Parse(boolVal));

				if (key == Rs.XmlAttributeData)
				{
					XPathNodeIterator ds = importNodeChildren.Current.SelectChildren(XPathNodeType.Element);
					GetAttributes(ds, dbObjectsAttributes);
				}
			}
		}
		#endregion
	}
}
