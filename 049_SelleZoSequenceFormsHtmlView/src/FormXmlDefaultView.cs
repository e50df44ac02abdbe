/*
 * Builds an XML document that describes a form for the HTML client. A single-record form becomes a
 * "Page" root holding one "control" element per field, and a multiple form becomes a "rows" root
 * with "HeaderTitle" entries and one "row" of "column" elements per data row. Row data comes from
 * either a FormDataView or a FormInstance, depending on which constructor was used. GetFieldValue
 * and GetFieldText prefer that row data and fall back to defaults from the injected provider. List
 * fields also run their database data source to emit "subItem" options. The XML is written to a
 * memory stream and then reloaded into an XmlDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.HtmlView.Utility;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Signing;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.HtmlView
{
	public class FormXmlDefaultView
	{
		/// <summary>
		/// Form whose fields are rendered; its IsMultiple flag picks between the grid layout and
		/// the page layout.
		/// </summary>
		private Form form;
		/// <summary>
		/// Gives the id used in attachment URLs and the fileupload attributes; it must be non-null
		/// because both constructors read its WorkflowInstance.
		/// </summary>
		private ActivityInstance activityInstance = null;
		/// <summary>
		/// Row source set by the FormDataView constructor; the getters treat a null here plus a
		/// non-null inputData as the signal to read instance rows instead.
		/// </summary>
		private FormDataView data;
		/// <summary>
		/// Row source set by the FormInstance constructor; it is read through GetFieldInstanceData,
		/// and only when data is null.
		/// </summary>
		private FormInstance inputData;
		private IFormDefaultValueProvider defaultValueResolver;
		/// <summary>
		/// Row count of whichever source was supplied, or zero when it was null; it drives the row
		/// loop and the single-form row index.
		/// </summary>
		private int dataRowsCount = 0;
		private Runtime.IWorkflowEngine engine;
		//En el caso de multiples almacenamos los valores defaults, para no estar seteando siempre el mismo valor en 
		//todas las filas que se vayan a mostrar
		private Dictionary<Guid, object> defaultValues = null;

		/// <summary>
		/// FormInstance-based view: data stays null, so the value getters with a row index of zero
		/// or more read directly from the instance rows.
		/// </summary>
		public FormXmlDefaultView(Form form, ActivityInstance activityInstance, FormInstance data, IFormDefaultValueProvider defaultValueResolver)
		{
			this.form = form;
			this.inputData = data;
			this.activityInstance = activityInstance;
			this.engine = activityInstance.WorkflowInstance.Engine;
			this.defaultValueResolver = defaultValueResolver;

			if (inputData != null)
			{
				dataRowsCount = inputData.Rows.Count;
			}
		}

		/// <summary>
		/// FormDataView-based view: inputData stays null, so values come from data view columns
		/// matched by database field name, ignoring case.
		/// </summary>
		public FormXmlDefaultView(Form form, ActivityInstance activityInstance, FormDataView data, IFormDefaultValueProvider defaultValueResolver)
		{
			this.form = form;
			this.data = data;
			this.activityInstance = activityInstance;
			this.engine = activityInstance.WorkflowInstance.Engine;
			this.defaultValueResolver = defaultValueResolver;

			if (data != null)
			{
				dataRowsCount = data.Count;
			}
		}

		/// <summary>
		/// Renders without an extra blank row and without a shared default-value cache.
		/// </summary>
		public XmlDocument RenderForm()
		{
			return RenderForm(false, null);
		}

		/// <summary>
		/// Writes the whole document in one pass; addNewRow only matters for multiple forms built
		/// from a FormDataView, and multipleDefaultValues is the cache that rendering can add
		/// entries to.
		/// </summary>
		public XmlDocument RenderForm(bool addNewRow, Dictionary<Guid, object> multipleDefaultValues)
		{
			XmlDocument formXml = new XmlDocument();
			// Stored for the duration of this call so the GetFieldValue overloads can reuse or
			// record defaults for the blank row (index -1); entries are added to the caller's
			// dictionary itself.
			this.defaultValues = multipleDefaultValues;

			using (MemoryStream stream = new MemoryStream())
			{

				using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
				{
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartDocument(false);
					IEnumerable<FormField> fields = null;
					// Multiple forms render columns in TabOrder, while single forms keep the
					// collection order.
					if (this.form.IsMultiple)
					{
						fields = this.form.Fields.OrderBy(field => field.TabOrder);

						xmlTextWriter.WriteStartElement("rows");
						xmlTextWriter.WriteAttributeString("Language", "1");
						xmlTextWriter.WriteAttributeString("formId", form.Id.ToString());
						xmlTextWriter.WriteAttributeString("Culture", GlobalizationInfo.Current.Culture.Name);
						xmlTextWriter.WriteAttributeString("UICulture", GlobalizationInfo.Current.UICulture.Name);
						xmlTextWriter.WriteAttributeString("Dir", GlobalizationInfo.Current.IsRightToLeft ? "rtl" : "ltr");
						if (form.Fields.Count > 0)
						{
							foreach (FormField field in fields)
							{
								InputField inputField = field as InputField;
								// For the sort parameter, single quotes are escaped with a
								// backslash, and an input field's database column name replaces
								// its tooltip; for example the tooltip "Client's" on a label gives
								// "Client\'s". The visible "value" attribute keeps the raw
								// tooltip, and only input fields are marked sortable.
								string value = field.Tooltip.Replace("'", @"\'");
								if (inputField != null)
								{
									value = inputField.DbFieldName.Replace("'", @"\'");
								}

								xmlTextWriter.WriteStartElement("HeaderTitle");
								xmlTextWriter.WriteAttributeString("value", field.Tooltip);
								xmlTextWriter.WriteAttributeString("style", field.IsVisible ? "" : "display:none;");
								xmlTextWriter.WriteAttributeString("canSorted", inputField == null ? "false" : "true");
								xmlTextWriter.WriteAttributeString("sortParameter", value);
								xmlTextWriter.WriteEndElement();
							}
						}

						// Each row id is its 1-based position (the third row gets "3"). Rows from
						// a FormInstance whose action is Delete get id "0" instead. With a
						// FormDataView source the delete check is skipped because inputData is
						// null.
						for (int i = 0; i < dataRowsCount; i++)
						{
							xmlTextWriter.WriteStartElement("row");
							xmlTextWriter.WriteAttributeString("name", "0");
							if (inputData != null && inputData.Rows[i].ActionType == FormInstanceRowActionType.Delete)
							{
								xmlTextWriter.WriteAttributeString("id", "0");
							}
							else
							{
								xmlTextWriter.WriteAttributeString("id", (i + 1).ToString());
							}
							xmlTextWriter.WriteAttributeString("MaxY", "0");
							RenderFieldCollection(xmlTextWriter, i, fields);
							xmlTextWriter.WriteEndElement();
						}

						//Para los multiples, cuando se deberia añadir una nueva fila, agregamos un row sin id
						if (addNewRow && this.data != null)
						{
							xmlTextWriter.WriteStartElement("row");
							xmlTextWriter.WriteAttributeString("name", "0");
							xmlTextWriter.WriteAttributeString("id", "0");
							xmlTextWriter.WriteAttributeString("MaxY", "0");
							RenderFieldCollection(xmlTextWriter, -1, fields); //El -1 hace que no se rendericen los valores de la fila
							xmlTextWriter.WriteEndElement();
						}
					}
					else
					{
						// Single forms show only the last row: with 3 rows the index is 2, and
						// with no rows it is -1, so every field falls back to its defaults.
						fields = form.Fields;
						xmlTextWriter.WriteStartElement("Page");
						xmlTextWriter.WriteAttributeString("RecordExist", dataRowsCount.ToString());
						xmlTextWriter.WriteAttributeString("Language", "1");
						xmlTextWriter.WriteAttributeString("Culture", GlobalizationInfo.Current.Culture.Name);
						xmlTextWriter.WriteAttributeString("UICulture", GlobalizationInfo.Current.UICulture.Name);
						xmlTextWriter.WriteAttributeString("Dir", GlobalizationInfo.Current.IsRightToLeft ? "rtl" : "ltr");
						xmlTextWriter.WriteAttributeString("formId", form.Id.ToString());

						RenderFieldCollection(xmlTextWriter, dataRowsCount - 1, fields);
					}

					// Closes whichever root was opened, "rows" or "Page".
					xmlTextWriter.WriteEndElement();
					// The writer must be flushed and the stream rewound before reading, or the
					// reader would see an incomplete document or start at the end of the stream.
					xmlTextWriter.Flush();
					stream.Seek(0, SeekOrigin.Begin);

					// The document is loaded while the writer and stream are still open, because
					// disposing the XmlTextWriter also closes the underlying stream.
					using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(stream))
					{
						formXml.Load(reader);
					}
				}
			}

			return formXml;
		}

		/// <summary>
		/// Writes Xml document to present a form.
		/// </summary>
		/// <param name="writer">Xml text writer.</param>
		/// <param name="index">The row index.</param>
		private void RenderFieldCollection(XmlTextWriter writer, int index, IEnumerable<FormField> fields)
		{
			if (fields != null)
			{
				foreach (FormField field in fields)
				{
					this.StartControlField(writer, field);
					this.StartItemField(writer, field);

					if (field is LabelField)
					{
						this.RenderField(writer, (LabelField)field);
					}
					else if (field is FileUploadField)
					{
						var fileUpload = (FileUploadField)field;
						// Returns the file id and whether it came from a default; the file name is
						// then looked up separately using that value.
						var fieldValue = GetFieldValue(fileUpload, index, out bool isDefault);
						var fileText = GetFieldText(fileUpload, index, fieldValue);

						// Build the URL to access the file associated to the form field.
						var builder = new SignedUriBuilder(new Uri(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + PathUtility.LayoutsVirtualPath + "ViewFile.aspx?activityInstanceId=" + this.activityInstance.Id.ToString(CultureInfo.InvariantCulture) + "&fileid=" + (fieldValue?.ToString())), SignedUriKey.Create());
						builder.ExpiryTime = WorkflowRuntime.Engine.GetEngineTime().AddMinutes(GetAttachmentExpirationFromConfiguration());
						builder.SigningComponents = SignedUriComponents.Component;

						this.RenderField(writer, (FileUploadField)field, fileText != null ? fileText : string.Empty, fieldValue != null ? fieldValue.ToString() : string.Empty, isDefault, builder.ToString());

					}
					else if (field is TextField)
					{
						// A null value becomes an empty string before rendering.
						object value = this.GetFieldValue((InputField)field, index);
						this.RenderField(writer, (TextField)field, value != null ? value.ToString() : string.Empty);
					}
					else if (field is FilteredListField)
					{
						object value = this.GetFieldValue((ListField)field, index);
						// An unfiltered FilteredListField is rendered exactly like a plain list. A
						// filtered one also reads the filtering field's value from the same row,
						// and the cast requires that filtering field to be a ListField.
						if (!((FilteredListField)field).IsFiltered)
						{
							this.RenderField(writer, (ListField)field, value, this.GetFieldText((ListField)field, index, value));
						}
						else
						{
							object filteringValue = this.GetFieldValue((ListField)((FilteredListField)field).FilteringField.Field, index);
							this.RenderField(writer, (FilteredListField)field, value, this.GetFieldText((ListField)field, index, value), filteringValue);
						}
					}
					else if (field is SPComboField)
					{
						object value = this.GetFieldValue((ListField)field, index);
						this.RenderField(writer, (ListField)field, value, this.GetFieldText((SPComboField)field, index, value));
					}
					else if (field is ListField)
					{
						object value = this.GetFieldValue((ListField)field, index);
						this.RenderField(writer, (ListField)field, value, this.GetFieldText((ListField)field, index, value));
					}

					// The first call closes Item and the second closes the column or control
					// element opened by StartControlField.
					EndField(writer);
					EndField(writer);
				}
			}
		}

		//Renders the used field based on type
		private void RenderField(XmlTextWriter writer, LabelField field)
		{
			writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
			writer.WriteAttributeString("required", false.ToString());
			writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
			if (typeof(ButtonField).IsInstanceOfType(field))
			{
				writer.WriteAttributeString("value", field.Text);
				// Style example: width 100, height 20, z-index 3 and visible gives
				// "width:100px;height:20px;z-index:3;"; a hidden field adds "display:none;".
				writer.WriteAttributeString("style", "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" + (!field.IsVisible ? "display:none;" : string.Empty));
				writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
				return;
			}
			else if (typeof(LabelControlField).IsInstanceOfType(field))
			{
				writer.WriteAttributeString("value", field.Text);
				writer.WriteAttributeString("style", "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" + (!field.IsVisible ? "display:none;" : string.Empty));
				return;
			}
			else if (typeof(ImageField).IsInstanceOfType(field))
			{
				// Images carry no value; the picture is shown as a non-repeating CSS background
				// that loads DisplayImage.axd with the field's ImageId.
				writer.WriteAttributeString("value", "");
				var style = "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";background-repeat: no-repeat;" + (!field.IsVisible ? "display:none;" : string.Empty);
				style += "background-image:url(DisplayImage.axd?resourceId=" + ((ImageField)field).ImageId + ");";
				writer.WriteAttributeString("style", style);
				return;
			}
			else if (typeof(HorizontalLineField).IsInstanceOfType(field))
			{
				writer.WriteAttributeString("value", field.Text);
				writer.WriteAttributeString("style", "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" + (!field.IsVisible ? "display:none;" : string.Empty));
				return;
			}
			if (typeof(RectangleField).IsInstanceOfType(field))
			{
				writer.WriteAttributeString("value", field.Text);
				writer.WriteAttributeString("style", "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" + (!field.IsVisible ? "display:none;" : string.Empty));
				return;
			}
			if (typeof(SubformField).IsInstanceOfType(field))
			{
				writer.WriteAttributeString("value", field.Text);
				writer.WriteAttributeString("style", "width:" + field.Style.Width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" + (!field.IsVisible ? "display:none;" : string.Empty));
				return;
			}
		}

		/// <summary>
		/// Also used for FileUploadField through the file-upload overload, which first writes these
		/// attributes with the file name as the value.
		/// </summary>
		private void RenderField(XmlTextWriter writer, TextField field, string value)
		{
			int width = field.Style.Width;
			// The Web Client expects the solid width for TextBox, DateTime, CheckBox and MultilineText, but the width include another elements in other follow-up fields
			if (field is HyperlinkField || field is FileUploadField)
			{
				width -= 65;
			}
			if (field is DateField)
			{
				width -= 23;
			}
			// Check boxes are normalised to "True" or "False": null, empty or any casing of
			// "false" gives "False", and anything else, such as "1" or "yes", gives "True".
			if (field is CheckBoxField)
			{
				value = (string.IsNullOrEmpty(value) || "False".Equals(value, StringComparison.OrdinalIgnoreCase)) ? "False" : "True";
			}
			writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
			writer.WriteAttributeString("required", field.IsRequired.ToString());
			writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
			writer.WriteAttributeString("value", value);
			writer.WriteAttributeString("style", "width:" + width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" +
				 (!field.IsVisible ? "display:none;" : string.Empty));
			writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
			writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
			// Only file upload and hyperlink fields get a name attribute.
			if (typeof(FileUploadField).IsInstanceOfType(field) || (typeof(HyperlinkField).IsInstanceOfType(field)))
			{
				writer.WriteAttributeString("name", field.Name);
			}
		}

		/// <summary>
		/// The text-field attributes come first, so "value" holds the file name. Then come the file
		/// id, "1" or "0" for whether the value is a default, the activity instance id and the
		/// signed attachment URL.
		/// </summary>
		private void RenderField(XmlTextWriter writer, FileUploadField field, string fileName, string fileId, bool isDefault, string attachmentUrl)
		{
			RenderField(writer, field, fileName);
			writer.WriteAttributeString("fileid", fileId);
			writer.WriteAttributeString("isdefault", isDefault ? "1" : "0");
			writer.WriteAttributeString("activityInstanceId", activityInstance.Id.ToString());
			writer.WriteAttributeString("attachmentUrl", attachmentUrl);
		}

		/// <summary>
		/// Unlike the plain list overload, width is not reduced. Relation attributes are written
		/// only when the source is a table definition and the field is filtered; they name the
		/// filtering field and the destination column of the first relation. Options are then
		/// listed inline unless the field is an AdvancedComboField.
		/// </summary>
		private void RenderField(XmlTextWriter writer, FilteredListField field, object value, string text, object filteringValue)
		{
			int width = field.Style.Width;

			writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
			writer.WriteAttributeString("required", field.IsRequired.ToString());
			writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
			writer.WriteAttributeString("value", value == null ? string.Empty : value.ToString());
			writer.WriteAttributeString("text", text);
			writer.WriteAttributeString("style", "width:" + width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" +
				   (!field.IsVisible ? "display:none;" : string.Empty));
			writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
			writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
			writer.WriteAttributeString("columnname", field.DataTextField);

			DbTableDataSourceDefinition dataSource = (field.DataSource as DbTableDataSourceDefinition);

			if (dataSource != null)
			{
				writer.WriteAttributeString("combosource", dataSource.CommandText);
				if (field.IsFiltered)
				{
					DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault();

					if (relation != null)
					{
						writer.WriteAttributeString("filtercombo", field.FilteringField.Field.Name);
						writer.WriteAttributeString("filtercolumn", relation.DestinationFieldName);
					}
				}
			}

			if (!(field is AdvancedComboField))
			{
				EnumerateFilteredDataSource(writer, field, value, filteringValue);
			}
		}

		/// <summary>
		/// Advanced, SP and dynamic-method combos lose 16 pixels of width, so a 150-wide combo is
		/// sent as 134. Only other list types have their options enumerated here; those three types
		/// get no subItem children.
		/// </summary>
		private void RenderField(XmlTextWriter writer, ListField field, object value, string text)
		{
			int width = field.Style.Width;
			// The Web Client expects the solid width for SimpleCombo
			if (field is AdvancedComboField || field is SPComboField || field is DynamicMethodComboField)
			{
				width -= 16;
			}
			writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
			writer.WriteAttributeString("required", field.IsRequired.ToString());
			writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
			writer.WriteAttributeString("value", value == null ? string.Empty : value.ToString());
			writer.WriteAttributeString("text", text);
			writer.WriteAttributeString("style", "width:" + width + "px;" + "height:" + field.Style.Height + "px;" + "z-index:" + field.Style.ZIndex + ";" +
				   (!field.IsVisible ? "display:none;" : string.Empty));
			writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
			writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
			writer.WriteAttributeString("columnname", field.DataTextField);


			DbTableDataSourceDefinition dataSource = field.DataSource as DbTableDataSourceDefinition;

			if (dataSource != null)
			{
				writer.WriteAttributeString("combosource", dataSource.CommandText);
			}

			if ((!(field is AdvancedComboField)) && (!(field is SPComboField)) && (!(field is DynamicMethodComboField)))
			{
				EnumerateDataSource(writer, field, value);
			}

			// SP combos backed by a database definition send their field id as combosource instead
			// of enumerating options.
			if (field is SPComboField && field.DataSource is DbDataSourceDefinition)
			{
				writer.WriteAttributeString("combosource", field.Id.ToString());
			}
		}

		#region Enumerate data source
		/// <summary>
		/// A blank option with value "0" is always written first. Real options are added only when
		/// the filtering value is neither null nor DBNull. The data source must be a table
		/// definition, because the cast throws otherwise, and return types other than DataSet or
		/// DataReader raise NotSupportedException.
		/// </summary>
		private void EnumerateFilteredDataSource(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
		{
			DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;

			writer.WriteStartElement("subItem");
			writer.WriteAttributeString("value", "0");
			writer.WriteAttributeString("text", string.Empty);
			writer.WriteAttributeString("selected", "0");
			writer.WriteEndElement();

			if ((filteringValue != null) && (!DBNull.Value.Equals(filteringValue)))
			{
				switch (dataSource.ReturnType)
				{
					case DbReturnType.DataSet:
						EnumerateFilteredDataSet(writer, field, selectedValue, filteringValue);
						break;
					case DbReturnType.DataReader:
						EnumerateFilteredDataReader(writer, field, selectedValue, filteringValue);
						break;
					default:
						throw new NotSupportedException("The specified return type is not supported for filtered combobox.");
				}
			}
		}

		/// <summary>
		/// The blank leading option is written only for ComboBoxField. Sources that are not
		/// database definitions, or that have an empty command text, stop after that optional blank
		/// item. Table sources run without parameters and are sorted by the bracketed sort field,
		/// so "Name" becomes "[Name]". Other database sources run without parameters or sorting. If
		/// the executor has the wrong type, InvalidCastException is thrown. Return types other than
		/// DataReader and DataSet write nothing further.
		/// </summary>
		private void EnumerateDataSource(XmlTextWriter writer, ListField field, object selectedValue)
		{
			IDataSourceDefinition dataSource = field.DataSource;

			if ((dataSource is DbDataSourceDefinition) && (field is SPComboField))
			{
				//Si la fuente es un SP, la informacion viene asincrona.
				writer.WriteCData(selectedValue as string);
				return;
			}

			if (field is ComboBoxField)
			{
				writer.WriteStartElement("subItem");
				writer.WriteAttributeString("value", "0");
				writer.WriteAttributeString("text", string.Empty);
				writer.WriteAttributeString("selected", "0");
				writer.WriteEndElement();
			}

			DbDataSourceDefinition dbDataSource = dataSource as DbDataSourceDefinition;

			if (dbDataSource == null || string.IsNullOrEmpty(dbDataSource.CommandText))
			{
				return;
			}

			if (dbDataSource is SelleZo.Sequence.Data.DbTableDataSourceDefinition)
			{
				SelleZo.Sequence.Data.IDbTableDataSourceExecutor executor = dbDataSource.GetExecutor() as SelleZo.Sequence.Data.IDbTableDataSourceExecutor;
				if (executor == null)
				{
					throw new InvalidCastException();
				}

				if (dbDataSource.ReturnType == SelleZo.Sequence.Data.DbReturnType.DataReader)
				{
					// The reader is disposed once enumeration finishes, which closes the result
					// set before the next field runs its query.
					using (IDataReader sourceReader = (IDataReader)executor.Execute((IDictionary<string, object>)null, "[" + field.DataSortField + "]"))
					{
						EnumerateDataReader(writer, sourceReader, field, selectedValue);
					}
				}
				else if (dbDataSource.ReturnType == SelleZo.Sequence.Data.DbReturnType.DataSet)
				{
					DataSet dataSet = (DataSet)executor.Execute((IDictionary<string, object>)null, "[" + field.DataSortField + "]");
					EnumerateDataSet(writer, dataSet, field, selectedValue);
					return;
				}
			}
			else
			{
				SelleZo.Sequence.Data.DbDataSourceExecutor executor = dbDataSource.GetExecutor() as SelleZo.Sequence.Data.DbDataSourceExecutor;

				if (executor == null)
				{
					throw new InvalidCastException();
				}

				if (dbDataSource.ReturnType == SelleZo.Sequence.Data.DbReturnType.DataReader)
				{
					using (IDataReader sourceReader = (IDataReader)executor.Execute())
					{
						EnumerateDataReader(writer, sourceReader, field, selectedValue);
					}
				}
				else if (dbDataSource.ReturnType == SelleZo.Sequence.Data.DbReturnType.DataSet)
				{
					DataSet dataSet = (DataSet)executor.Execute();
					EnumerateDataSet(writer, dataSet, field, selectedValue);
				}
			}
		}

		/// <summary>
		/// The option value comes from DataValueField when it is set, and from the "fldId" column
		/// otherwise. Selection compares string forms, so a selected int 5 matches a column value
		/// of "5". Each option also carries the field's CSS class. Attributes must be written
		/// before EndElement, because the writer closes the subItem element there.
		/// </summary>
		private void EnumerateDataReader(XmlTextWriter writer, IDataReader reader, ListField field, object selectedValue)
		{
			while (reader.Read())
			{
				object value = null;

				writer.WriteStartElement("subItem");

				if (field.DataValueField != null)
				{
					value = reader[field.DataValueField];
				}
				else if (reader["fldId"] != null)
				{
					value = reader["fldId"];
				}
				else
				{
					value = string.Empty;
				}

				writer.WriteAttributeString("value", value.ToString());
				writer.WriteAttributeString("text", reader[field.DataTextField] != null ? reader[field.DataTextField].ToString() : string.Empty);
				writer.WriteAttributeString("class", field.Style.ClassName);

				if (selectedValue != null && selectedValue.ToString() == value.ToString())
				{
					writer.WriteAttributeString("selected", "1");
				}
				else
				{
					writer.WriteAttributeString("selected", "0");
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Filters the table through its first relation: the filtering list's DataValueField must
		/// equal the filtering value. When that list's secondary type is Guid, a value whose text
		/// parses as a Guid is converted first, and unparsable text is passed as is. Sorting uses
		/// "[Table].[SortField]", for example "[Cities].[Name]".
		/// </summary>
		private void EnumerateFilteredDataReader(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
		{
			DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;

			ListField filteringField = field.FilteringField.Field as ListField;		// Cache original to avoid multiple member resolutions....
			DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault();
			IDbTableDataSourceExecutor executor = (IDbTableDataSourceExecutor)dataSource.GetExecutor();
			DbDataSourceRelationExecutionFilter filter = new DbDataSourceRelationExecutionFilter();

			if (filteringField.DbSecondaryFieldType == DbType.Guid)
			{
				Guid guidValue = Guid.Empty;

				if (GuidUtil.TryParse(filteringValue.ToString(), out guidValue))
				{
					filteringValue = guidValue;
				}
			}
			filter.Add(relation.Name, filteringField.DataValueField, filteringValue);

			using (IDataReader sourceReader = (IDataReader)executor.ExecuteWithRelations(filter, string.Format("[{0}].[{1}]", dataSource.TableName, field.DataSortField)))
			{
				EnumerateDataReader(writer, sourceReader, field, selectedValue);
			}
		}

		/// <summary>
		/// Only the first table's rows are listed, because DataTableReader.Read stays within the
		/// current table and NextResult is never called. The text column is cast to string, so it
		/// must hold strings, not DBNull. Unlike the reader path, no class attribute is written.
		/// </summary>
		private void EnumerateDataSet(XmlTextWriter writer, DataSet dataSet, ListField field, object selectedValue)
		{
			using (DataTableReader reader = dataSet.CreateDataReader())
			{
				while (reader.Read())
				{
					object value = reader[field.DataValueField];

					writer.WriteStartElement("subItem");
					writer.WriteAttributeString("value", value.ToString());
					writer.WriteAttributeString("text", (string)reader[field.DataTextField]);

					if (selectedValue != null && selectedValue.ToString() == value.ToString())
					{
						writer.WriteAttributeString("selected", "1");
					}
					else
					{
						writer.WriteAttributeString("selected", "0");
					}

					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// The DataSet counterpart of EnumerateFilteredDataReader. It builds the same relation
		/// filter, converts Guid values the same way and uses the same "[Table].[SortField]" sort,
		/// then lists rows through EnumerateDataSet.
		/// </summary>
		private void EnumerateFilteredDataSet(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
		{
			DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;
			ListField filteringField = field.FilteringField.Field as ListField;     // Cache original to avoid multiple member resolutions....
			DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault();
			IDbTableDataSourceExecutor executor = (IDbTableDataSourceExecutor)dataSource.GetExecutor();
			DbDataSourceRelationExecutionFilter filter = new DbDataSourceRelationExecutionFilter();
			DataSet sourceSet;

			if (filteringField.DbSecondaryFieldType == DbType.Guid)
			{
				Guid guidValue = Guid.Empty;

				if (GuidUtil.TryParse(filteringValue.ToString(), out guidValue))
				{
					filteringValue = guidValue;
				}
			}

			filter.Add(relation.Name, filteringField.DataValueField, filteringValue);

			sourceSet = (DataSet)executor.ExecuteWithRelations(filter, string.Format("[{0}].[{1}]", dataSource.TableName, field.DataSortField));

			EnumerateDataSet(writer, sourceSet, field, selectedValue);
		}
		#endregion

		/// <summary>
		/// The element name follows the owning form's IsMultiple flag, so grid cells become
		/// "column" and page controls become "control". Left 10, top 40, width 100 and z-index 1
		/// gives "position:absolute;left:10px;top:40px;width:100px;z-index:1;". The element stays
		/// open until the second EndField.
		/// </summary>
		private void StartControlField(XmlTextWriter writer, FormField field)
		{
			if (field.Form.IsMultiple)
			{
				writer.WriteStartElement("column");
			}
			else
			{
				writer.WriteStartElement("control");
			}

			writer.WriteAttributeString("style", "position:absolute;left:" + field.Style.Left + "px;" + "top:" + field.Style.Top + "px;" + "width:" + field.Style.Width + "px;" + "z-index:" + field.Style.ZIndex + ";");
			writer.WriteAttributeString("show", field.IsVisible.ToString());
		}

		/// <summary>
		/// Item is left open so the type-specific RenderField can add attributes, which must come
		/// before any subItem child is written. The class attribute is omitted when the style has
		/// no class name.
		/// </summary>
		private void StartItemField(XmlTextWriter writer, FormField field)
		{
			writer.WriteStartElement("Item");
			writer.WriteAttributeString("id", field.Name);
			writer.WriteAttributeString("fieldId", field.Id.ToString());
			if (field.Style.ClassName != null)
			{
				writer.WriteAttributeString("class", field.Style.ClassName);
			}
			writer.WriteAttributeString("title", field.Tooltip);
		}

		private void EndField(XmlTextWriter writer)
		{
			writer.WriteEndElement();
		}

		#region "GetFieldValue"

		/// <summary>
		/// Resolution order: FormInstance rows win outright for indexes of zero or more. Otherwise
		/// the value starts as an empty string and takes the evaluated default when there is no
		/// data view, the data view is empty, or this is the cached blank row. A matching data view
		/// column then overrides it. Finally, null, DBNull or an overwritable field re-evaluates
		/// the default, without the cache. For example, an overwritable field whose row holds 7
		/// ends with its default. DateTime values on date fields are formatted as text.
		/// </summary>
		private object GetFieldValue(InputField ff, int index)
		{
			object value = string.Empty;

			if (data == null && inputData != null && index >= 0)
			{
				return GetFieldValueFromInput(ff, index);
			}

			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1 && defaultValues != null)))
			{
				if (ff.DefaultValue != null)
				{
					if (index == -1 && defaultValues != null)
					{
						// For the blank row, each field's default is evaluated once and stored
						// under its id, so later blank rows sharing the dictionary reuse it.
						if (defaultValues.ContainsKey(ff.Id))
						{
							value = defaultValues[ff.Id];
						}
						else
						{
							value = defaultValueResolver.GetValue(ff.DefaultValue);
							defaultValues.Add(ff.Id, value);
						}

					}
					else
					{
						value = defaultValueResolver.GetValue(ff.DefaultValue);
					}
				}
			}

			if (data != null && data.Count > 0 && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					value = data[index][ff.DbFieldName];
				}
			}

			if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
			{
				if (ff.DefaultValue != null)
				{
					value = defaultValueResolver.GetValue(ff.DefaultValue);
				}
			}

			if (ff is DateField && value is DateTime)
			{
				value = FormatDateOut((DateTime)value);
			}

			return value;
		}

		/// <summary>
		/// Input fields are looked up by their database field name in the instance row.
		/// </summary>
		private object GetFieldValueFromInput(InputField ff, int index)
		{
			return GetFieldInstanceData(inputData.Rows[index], ff.DbFieldName);
		}

		/// <summary>
		/// List fields are matched by their secondary column name, which GetFieldInstanceData maps
		/// to the list's selected Value.
		/// </summary>
		private object GetFieldValueFromInput(ListField ff, int index)
		{
			return GetFieldInstanceData(inputData.Rows[index], ff.DbSecondaryFieldName);
		}

		/// <summary>
		/// Text is matched by the list's DbFieldName, which GetFieldInstanceData maps to TextValue;
		/// the value argument is not used here.
		/// </summary>
		private string GetFieldTextFromInput(ListField ff, int index, object value)
		{
			return GetFieldInstanceData(inputData.Rows[index], ff.DbFieldName).ToString();
		}

		/// <summary>
		/// Follows the same order as the InputField overload, but reads the DbSecondaryFieldName
		/// column and does no date formatting. The starting value is the zero of the secondary
		/// DbType, so with no data and no default an Int32 list yields 0 and a Guid list yields
		/// Guid.Empty instead of an empty string.
		/// </summary>
		private object GetFieldValue(ListField ff, int index)
		{

			object value = GetDefaultValueFromDbType(ff.DbSecondaryFieldType);

			if (data == null && inputData != null && index >= 0)
			{
				return GetFieldValueFromInput(ff, index);
			}

			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1 && defaultValues != null)))
			{
				if (ff.DefaultValue != null)
				{
					if (index == -1 && defaultValues != null)
					{
						if (defaultValues.ContainsKey(ff.Id))
						{
							value = defaultValues[ff.Id];
						}
						else
						{
							value = defaultValueResolver.GetValue(ff.DefaultValue);
							defaultValues.Add(ff.Id, value);
						}
					}
					else
					{
						value = defaultValueResolver.GetValue(ff.DefaultValue);
					}
				}
			}

			if (data != null && data.Count > 0 && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbSecondaryFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					value = data[index][ff.DbSecondaryFieldName];
				}
			}

			if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
			{
				if (ff.DefaultValue != null)
				{
					value = defaultValueResolver.GetValue(ff.DefaultValue);
				}
			}

			return value;
		}

		/// <summary>
		/// Text comes from the DbFieldName column. Default text is found by looking up the already
		/// resolved value through the list's table source. Unlike the value getters, the blank row
		/// (index -1) falls back to defaults even without a cache, and default text is never
		/// cached. A null result becomes an empty string.
		/// </summary>
		private string GetFieldText(ListField ff, int index, object value)
		{
			object text = string.Empty;

			if (data == null && inputData != null && index >= 0)
			{
				return GetFieldTextFromInput(ff, index, value);
			}

			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1)))
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			if (data != null && data.Count > 0 && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					text = data[index][ff.DbFieldName];
				}
			}

			if (text == null || DBNull.Value.Equals(text) || ff.IsOverwritable)
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			return text != null ? text.ToString() : string.Empty;
		}

		/// <summary>
		/// Follows the same flow as the ListField text overload, but default text is fetched by
		/// running the SP combo's stored-procedure source with the value as a parameter.
		/// </summary>
		private string GetFieldText(SPComboField ff, int index, object value)
		{
			object text = string.Empty;

			if (data == null && inputData != null && index >= 0)
			{
				return GetFieldTextFromInput(ff, index, value);
			}

			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1)))
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			if ((data != null) && (data.Count > 0) && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					text = data[index][ff.DbFieldName];
				}
			}

			if ((text == null) || (DBNull.Value.Equals(text)) || (ff.IsOverwritable))
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			return text != null ? text.ToString() : string.Empty;
		}

		/// <summary>
		/// There is no FormInstance shortcut: only data view columns or defaults are used.
		/// isDefault starts true and turns false once the DbSecondaryFieldName column exists in the
		/// row, even if a DBNull there is later replaced by the default. It also ends false when
		/// the final value is null.
		/// </summary>
		private object GetFieldValue(FileUploadField ff, int index, out bool isDefault)
		{
			isDefault = true;
			object value = string.Empty;
			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1 && defaultValues != null)))
			{
				if (ff.DefaultValue != null)
				{
					if (index == -1 && defaultValues != null)
					{
						if (defaultValues.ContainsKey(ff.Id))
						{
							value = defaultValues[ff.Id];
						}
						else
						{
							value = defaultValueResolver.GetValue(ff.DefaultValue);
							defaultValues.Add(ff.Id, value);
						}
					}
					else
					{
						value = defaultValueResolver.GetValue(ff.DefaultValue);
					}
				}
			}

			if (data != null && data.Count > 0 && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbSecondaryFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					value = data[index][ff.DbSecondaryFieldName];
					isDefault = false;
				}
			}

			if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
			{
				if (ff.DefaultValue != null)
				{
					value = defaultValueResolver.GetValue(ff.DefaultValue);
				}
			}

			isDefault = isDefault && value != null;
			return value;
		}

		/// <summary>
		/// The file name is read from the DbFieldName column, with default text taken from the file
		/// field's default expression whenever the row has no usable text or the field is
		/// overwritable.
		/// </summary>
		private string GetFieldText(FileUploadField ff, int index, object value)
		{
			object text = string.Empty;

			if ((data == null || (data != null && data.Count == 0) || (data != null && index == -1)))
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			if ((data != null) && (data.Count > 0) && (index >= 0))
			{
				if (data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
				{
					text = data[index][ff.DbFieldName];
				}
			}

			// Si el campo es overwritable y el valor en data es null hay q poner el valor por defecto.
			if ((text == null) || (DBNull.Value.Equals(text)) || (ff.IsOverwritable))
			{
				if (ff.DefaultValue != null)
				{
					text = GetDefaultText(ff, value);
				}
			}

			if (text != null)
			{
				return text.ToString();
			}

			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Formats with the current globalization date format; if formatting throws, the message is
		/// logged and an empty string is returned, so the field shows blank.
		/// </summary>
		private string FormatDateOut(DateTime dateTime)
		{
			var returnValue = string.Empty;

			try
			{
				returnValue = dateTime.ToString(GlobalizationInfo.Current.DateFormat);
			}
			catch (Exception ex)
			{
				DiagnosticUtility.EventLog.LogError(ex.Message);
			}

			return returnValue;
		}

		#region Default value

		private string GetDefaultText(SPComboField spComboField, object value)
		{
			var returnValue = string.Empty;

			var dataSource = spComboField.DataSource as DbDataSourceDefinition;

			if ((dataSource == null) && (dataSource.CommandType != System.Data.CommandType.StoredProcedure))
			{
				throw new Exception("Unknown IDataSourceDefinition");
			}

			// Get transactional executor from the workflow engine
			var executor = dataSource.GetExecutor() as DbDataSourceExecutor;

			if (executor == null)
			{
				throw new InvalidCastException();
			}

			DataSourceExecutionContext context = new DataSourceExecutionContext();

			foreach (DbDataSourceParameter param in dataSource.Parameters)
			{
				if (param.ParameterName.Equals("@fieldValue", StringComparison.InvariantCultureIgnoreCase))
				{
					context.ExecutionParameters[param.ParameterName] = value;
				}
				else
				{
					context.ExecutionParameters[param.ParameterName] = DBNull.Value;
				}
			}

			if (dataSource.ReturnType == DbReturnType.DataReader)
			{
				using (IDataReader reader = (IDataReader)executor.Execute(context))
				{
					if (reader.Read())
					{
						returnValue = reader[spComboField.DataTextField].ToString();
					}
				}
			}
			else if (dataSource.ReturnType == DbReturnType.DataSet)
			{
				DataSet dataSet = (DataSet)executor.Execute(context);

				if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
				{
					returnValue = dataSet.Tables[0].Rows[0][spComboField.DataTextField].ToString();
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Non-table sources give an empty string. Otherwise the source runs with a single filter
		/// pairing DataValueField with the value, and the text is read from the first row; no rows
		/// gives an empty string.
		/// </summary>
		private string GetDefaultText(ListField listField, object value)
		{
			var returnValue = string.Empty;
			DbTableDataSourceDefinition dataSource = listField.DataSource as DbTableDataSourceDefinition;

			if (dataSource == null)
			{
				return returnValue;
			}

			// Get transactional executor from the workflow engine
			IDbTableDataSourceExecutor executor = dataSource.GetExecutor() as IDbTableDataSourceExecutor;

			if (executor == null)
			{
				throw new InvalidCastException();
			}

			Dictionary<string, object> filter = new Dictionary<string, object>();
			filter.Add(listField.DataValueField, value);

			if (dataSource.ReturnType == DbReturnType.DataReader)
			{
				using (IDataReader reader = (IDataReader)executor.Execute(filter))
				{
					if (reader.Read())
					{
						returnValue = reader[listField.DataTextField].ToString();
					}
				}
			}
			else if (dataSource.ReturnType == DbReturnType.DataSet)
			{
				DataSet dataSet = (DataSet)executor.Execute(filter);

				if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
				{
					returnValue = dataSet.Tables[0].Rows[0][listField.DataTextField].ToString();
				}
			}

			return returnValue;
		}

		private string GetDefaultText(FileUploadField fileUploadFiled, object value)
		{
			var returnValue = string.Empty;

			// The default expression's text has every ".value" removed and is evaluated again as
			// an object expression, so "X.value" becomes "X". A result that is not a string
			// becomes an empty string.
			var sqExpression = SqExpression.Object(fileUploadFiled.DefaultValue.ToString().Replace(".value", string.Empty));

			returnValue = defaultValueResolver.GetValue(sqExpression) as string;

			return (returnValue ?? string.Empty);
		}

		#endregion Default value

		#region Multiples datareder

		/// <summary>
		/// Scans the row's field instances in order and returns the first case-insensitive match. A
		/// text field matches on DbFieldName and returns its raw value, with DateTime values on
		/// date fields formatted. A list field matching DbSecondaryFieldName returns Value, or
		/// DBNull when that is null. A list field matching DbFieldName returns TextValue, or an
		/// empty string when that is null. Instances that are not ListFieldInstance are skipped,
		/// and no match returns an empty string.
		/// </summary>
		public object GetFieldInstanceData(FormInstanceRow item, string columnName)
		{
			foreach (InputFieldInstance field in item)
			{
				InputField formfield = field.Field as InputField;
				if (formfield != null)
				{
					if (formfield is TextField)
					{
						if (String.Compare(formfield.DbFieldName, columnName, true) == 0)
						{
							object value = field.Value;

							if (formfield is DateField && value is DateTime)
							{
								value = FormatDateOut((DateTime)value);
							}

							return value;
						}
					}
					else if (formfield is ListField)
					{
						if (String.Compare(((ListField)formfield).DbSecondaryFieldName, columnName, true) == 0)
						{
							ListFieldInstance simplelistfield = field as ListFieldInstance;
							if (simplelistfield == null)
							{
								continue;
							}
							else
							{
								if (simplelistfield.Value == null)
								{
									return DBNull.Value;
								}
								else
								{
									return simplelistfield.Value;
								}
							}
						}
						else if (String.Compare(((ListField)formfield).DbFieldName, columnName, true) == 0)
						{
							ListFieldInstance simplelistfield = field as ListFieldInstance;
							if (simplelistfield != null)
							{
								if (simplelistfield.TextValue == null)
								{
									return string.Empty;
								}
								else
								{
									return simplelistfield.TextValue;
								}
							}
						}
					}
				}
			}

			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Reads the link lifetime in minutes from app settings; a missing or non-integer setting
		/// gives 180, while "60" gives 60.
		/// </summary>
		private static int GetAttachmentExpirationFromConfiguration()
		{
			int attachmentExpiration;

			if (System.Configuration.ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.AttachmentLinkExpiration"] != null)
			{
				if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.AttachmentLinkExpiration"], out attachmentExpiration))
				{
					return attachmentExpiration;
				}
			}

			return 180;
		}

		/// <summary>
		/// Maps a DbType to the zero of its CLR type. VarNumeric, Currency and Double all give a
		/// double 0.0. All date and time types give DateTime.MinValue. Unlisted types such as
		/// Binary or Object give null.
		/// </summary>
		private object GetDefaultValueFromDbType(DbType dbType)
		{
			switch (dbType)
			{
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
					return string.Empty;
				case DbType.SByte:
					return (SByte)0;
				case DbType.UInt16:
					return (UInt16)0;
				case DbType.UInt32:
					return (UInt32)0;
				case DbType.UInt64:
					return (UInt64)0;
				case DbType.Int16:
					return (Int16)0;
				case DbType.Int32:
					return (Int32)0;
				case DbType.Int64:
					return (Int64)0;
				case DbType.Single:
					return (Single)0.0;
				case DbType.VarNumeric:
				case DbType.Currency:
				case DbType.Double:
					return (Double)0.0;
				case DbType.Decimal:
					return decimal.Zero;
				case DbType.Boolean:
					return false;
				case DbType.Guid:
					return Guid.Empty;
				case DbType.DateTime:
				case DbType.DateTime2:
				case DbType.Date:
				case DbType.Time:
				case DbType.DateTimeOffset:
					return DateTime.MinValue;
				case DbType.Byte:
					return (Byte)0;
				default:
					return null;
			}
		}
	}
}
