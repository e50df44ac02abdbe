/*
 * Builds an XmlDocument that describes a form's fields and their current values. A form marked
 * multiple becomes a "rows" root holding one HeaderTitle per field, one row element per data row
 * and an optional blank new row. Any other form becomes a "Page" root with a single set of
 * controls for the last record. Values come either from a FormInstance's field instances or from a
 * FormDataView's columns, and fall back to defaults resolved through the supplied resolver. List
 * fields also query their database data sources and emit their selectable items as subItem
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Diagnostics;
using System.Data;
using System.Web.UI;
using SelleZo.Sequence.Serialization;
using System.IO;
using SelleZo.Sequence.Runtime.Web.UI.Web.HtmlView;
using SelleZo.Sequence.Data;
using System.Reflection;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    /// <summary>
    /// Each constructor sets only one of _data and _inputData. Every value lookup first tests which
    /// of them is non-null, so the two sources are never mixed within one render.
    /// </summary>
    public class FormXmlDefaultView
    {
        #region Fields

        private Form _form;
        /// <summary>
        /// Tabular source. When it is non-null, values are read by column name from the row at the
        /// render index.
        /// </summary>
        private FormDataView _data;
        /// <summary>
        /// Instance source. Lookups use it only while _data is null.
        /// </summary>
        private FormInstance _inputData;
        /// <summary>
        /// Resolves DefaultValue expressions. The file-upload path also reads its ActivityInstance,
        /// so that must be set whenever a form contains upload fields.
        /// </summary>
        private FormViewDefaultValueResolver _defaultValueResolver;
        /// <summary>
        /// Row count of whichever source was supplied, or 0 when it was null. It bounds the
        /// multiple-form row loop and sets the single-record index (count - 1).
        /// </summary>
        private int _dataRowsCount;
        private IWorkflowEngine _engine;
        /// <summary>
        /// Per-render cache of resolved defaults for the new row, keyed by field Id. It is the
        /// caller's own dictionary, so entries added while rendering are still there for the caller
        /// afterwards. Null turns caching off.
        /// </summary>
        private Dictionary<Guid, object> _cookedDefaultValues;

        #endregion

        #region Ctors

        /// <summary>
        /// Instance mode: _data stays null, so lookups go through the instance rows. A null
        /// instance leaves the row count at 0, and the single-record view then renders defaults
        /// only.
        /// </summary>
        public FormXmlDefaultView(Form form, FormInstance data, IWorkflowEngine engine, FormViewDefaultValueResolver defaultValueResolver)
        {
            _form = form;
            _inputData = data;
            _engine = engine;
            this._defaultValueResolver = defaultValueResolver;

            if (_inputData != null)
            {
                _dataRowsCount = _inputData.Rows.Count;
            }
        }

        /// <summary>
        /// Data-view mode. Only this mode can render an extra new row, because RenderForm checks
        /// _data before adding one.
        /// </summary>
        public FormXmlDefaultView(Form form, FormDataView data, IWorkflowEngine engine, FormViewDefaultValueResolver defaultValueResolver)
        {
            _form = form;
            _data = data;
            _engine = engine;
            this._defaultValueResolver = defaultValueResolver;

            if (data != null)
            {
                _dataRowsCount = data.Count;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Renders without an extra new row and without a default-value cache.
        /// </summary>
        public XmlDocument RenderForm()
        {
            return RenderForm(false, null);
        }

        /// <summary>
        /// Writes into a memory stream through an indented UTF-8 writer, then reloads the bytes
        /// into an XmlDocument. The dictionary passed here replaces any cache left by an earlier
        /// call, even when it is null.
        /// </summary>
        public XmlDocument RenderForm(bool addNewRow, Dictionary<Guid, object> multipleDefaultValues)
        {
            _cookedDefaultValues = multipleDefaultValues;
            MemoryStream ms = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            // Passing false writes standalone="no" in the XML declaration.
            writer.WriteStartDocument(false);

            IEnumerable<FormField> fields = null;
            if (_form.IsMultiple)
            {
                // OrderBy is lazy and stable. The sequence is sorted again each time it is
                // enumerated: once for the headers and once per row. Fields with equal TabOrder
                // keep their collection order.
                fields = _form.Fields.OrderBy(field => field.TabOrder);
                writer.WriteStartElement("rows", null);

                writer.WriteAttributeString("Language", "1");
                writer.WriteAttributeString("formId", _form.Id.ToString());

                // Add Globalization information to the XML document
                writer.WriteAttributeString("Culture", GlobalizationInfo.Current.Culture.Name);
                writer.WriteAttributeString("UICulture", GlobalizationInfo.Current.UICulture.Name);
                writer.WriteAttributeString("Dir", (GlobalizationInfo.Current.IsRightToLeft ? "rtl" : "ltr"));

                if (_form.Fields.Count > 0)
                {
                    foreach (FormField item in fields)
                    {
                        InputField inputField = item as InputField;
                        // Each single quote becomes a backslash-escaped quote, e.g. it's becomes
                        // it\'s. Input fields replace this with their escaped DbFieldName, while
                        // every other field keeps its escaped tooltip.
                        string sortParameter = item.Tooltip.Replace("'", @"\'");
                        if (inputField != null)
                        {
                            sortParameter = inputField.DbFieldName.Replace("'", @"\'");
                        }

                        writer.WriteStartElement("HeaderTitle", null);
                        writer.WriteAttributeString("value", item.Tooltip);
                        writer.WriteAttributeString("style", (item.IsVisible ? "" : "display:none;"));
                        // Only input fields are marked sortable. Labels, buttons and other
                        // non-input fields get canSorted false.
                        writer.WriteAttributeString("canSorted", (inputField != null ? "true" : "false"));
                        writer.WriteAttributeString("sortParameter", sortParameter);
                        writer.WriteEndElement();
                    }
                }

                // Row ids are 1-based: data row i is emitted with id i+1 but rendered from index
                // i. So with three rows the ids are 1, 2, 3 and the indices 0, 1, 2.
                for (int i = 0; i < _dataRowsCount; i++)
                {
                    writer.WriteStartElement("row", null);
                    writer.WriteAttributeString("name", "0");
                    writer.WriteAttributeString("id", (i + 1).ToString());
                    writer.WriteAttributeString("MaxY", "0");
                    RenderFieldCollection(writer, i, fields);
                    writer.WriteEndElement();
                }

                // The new row gets id 0 and index -1. The lookups treat -1 as no data row and take
                // defaults, reusing _cookedDefaultValues when it is non-null. It is skipped in
                // instance mode because _data is null there.
                if (addNewRow && _data != null)
                {
                    writer.WriteStartElement("row", null);
                    writer.WriteAttributeString("name", "0");
                    writer.WriteAttributeString("id", "0");
                    writer.WriteAttributeString("MaxY", "0");
                    RenderFieldCollection(writer, -1, fields);
                    writer.WriteEndElement();
                }
            }
            else
            {
                // Single-record mode keeps the form's own field order, unlike the tab-ordered
                // multiple mode.
                fields = _form.Fields;

                writer.WriteStartElement("Page", null);
                // The row count, so a value of 0 means no stored record backs the rendered values.
                writer.WriteAttributeString("RecordExist", _dataRowsCount.ToString());

                writer.WriteAttributeString("Language", "1");
                // Add Globalization information to the XML document
                writer.WriteAttributeString("Culture", GlobalizationInfo.Current.Culture.Name);
                writer.WriteAttributeString("UICulture", GlobalizationInfo.Current.UICulture.Name);
                writer.WriteAttributeString("Dir", (GlobalizationInfo.Current.IsRightToLeft ? "rtl" : "ltr"));

                writer.WriteAttributeString("formId", _form.Id.ToString());

                // The single-record view shows the last data row. With no data, the index is -1,
                // which the value lookups treat as "use defaults". Input-instance mode with no
                // rows uses the defaults as well.
                RenderFieldCollection(writer, _dataRowsCount - 1, fields);
            }

            // Closes the root element. The writer must be flushed before the stream is rewound,
            // otherwise output still buffered in the writer would be missing when the document
            // loads.
            writer.WriteEndElement();
            writer.Flush();
            ms.Seek(0, SeekOrigin.Begin);

            XmlDocument xml = new XmlDocument();
            xml.Load(ms);
            ms.Close();
            writer.Close();
            return xml;
        }

        /// <summary>
        /// Emits one control or column element per field, each wrapping an Item element that
        /// receives the type-specific attributes and, for list fields, subItem children. The type
        /// tests run from most to least specific: FileUploadField before TextField, and
        /// FilteredListField and SPComboField before ListField, because each of those is also an
        /// instance of the later type. A field matching none of the tests gets only the wrapper
        /// attributes. A null field sequence writes nothing.
        /// </summary>
        private void RenderFieldCollection(XmlTextWriter writer, int index, IEnumerable<FormField> fields)
        {
            if (fields != null)
            {
                foreach (FormField field in fields)
                {
                    StartControlField(writer, field);
                    StartItemField(writer, field);

                    if (field is LabelField)
                    {
                        RenderField(writer, (LabelField)field);
                    }
                    else if (field is FileUploadField)
                    {
                        bool isDefault;
                        // The value is the stored file id and the text is the file name. isDefault
                        // records whether the id came from a default rather than from the data
                        // row.
                        object value = GetFieldValue((FileUploadField)field, index, out isDefault);
                        string text = GetFieldText((FileUploadField)field, index, value);
                        // Null from either lookup is written as an empty attribute.
                        RenderField(writer, (FileUploadField)field, text ?? string.Empty, value?.ToString() ?? string.Empty, isDefault);
                    }
                    else if (field is TextField)
                    {
                        // The InputField overload reads the column named by DbFieldName and
                        // formats dates.
                        object value = GetFieldValue((InputField)field, index);
                        RenderField(writer, (TextField)field, value?.ToString() ?? string.Empty);
                    }
                    else if (field is FilteredListField)
                    {
                        object value = GetFieldValue((ListField)field, index);

                        // An unfiltered FilteredListField renders like an ordinary list. A
                        // filtered one first reads its parent field's current value from the same
                        // row, and that value decides which items are listed.
                        if (!((FilteredListField)field).IsFiltered)
                        {
                            RenderField(writer, (ListField)field, value, GetFieldText((ListField)field, index, value));
                        }
                        else
                        {
                            // The parent is looked up through the ListField overload, so its value
                            // comes from the parent's secondary column, exactly as the parent
                            // itself is rendered.
                            object filteringValue = GetFieldValue((ListField)((FilteredListField)field).FilteringField.Field, index);
                            RenderField(writer, (FilteredListField)field, value, GetFieldText((ListField)field, index, value), filteringValue);
                        }
                    }
                    else if (field is SPComboField)
                    {
                        object value = GetFieldValue((ListField)field, index);
                        // The SPComboField overload of GetFieldText takes its default text from
                        // the combo's stored command instead of from a table lookup.
                        RenderField(writer, (ListField)field, value, GetFieldText((SPComboField)field, index, value));
                    }
                    else if (field is ListField)
                    {
                        object value = GetFieldValue((ListField)field, index);
                        RenderField(writer, (ListField)field, value, GetFieldText((ListField)field, index, value));
                    }

                    // Two closes: the first ends Item, the second ends the control or column
                    // element opened by StartControlField.
                    EndField(writer);
                    EndField(writer);
                }
            }
        }

        /// <summary>
        /// Writes attributes for non-input fields, and required is always False. The nested type
        /// tests select the case. Buttons get value, style and tabindex. Images get an empty value
        /// and a background-image style. Label controls, horizontal lines, rectangles and subforms
        /// get value and style. Any other label type stops after disabled, required and type.
        /// </summary>
        void RenderField(XmlTextWriter writer, LabelField field)
        {
            writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
            writer.WriteAttributeString("required", false.ToString());
            writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
            if (!typeof(ButtonField).IsInstanceOfType(field))
            {
                if (!typeof(LabelControlField).IsInstanceOfType(field))
                {
                    if (!typeof(ImageField).IsInstanceOfType(field))
                    {
                        if (!typeof(HorizontalLineField).IsInstanceOfType(field))
                        {
                            if (!typeof(RectangleField).IsInstanceOfType(field))
                            {
                                // Reached only for types that are none of the five checked above.
                                // Only subforms get value and style here; the rest return with
                                // just the three common attributes.
                                if (typeof(SubformField).IsInstanceOfType(field))
                                {
                                    writer.WriteAttributeString("value", field.Text);
                                    writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
                                    {
                                field.Style.Width,
                                field.Style.Height,
                                field.Style.ZIndex,
                                field.IsVisible ? string.Empty : "display:none;"
                                    }));
                                }
                                return;
                            }
                            writer.WriteAttributeString("value", field.Text);
                            writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
                            {
                        field.Style.Width,
                        field.Style.Height,
                        field.Style.ZIndex,
                        field.IsVisible ? string.Empty : "display:none;"
                            }));
                            return;
                        }
                        else
                        {
                            writer.WriteAttributeString("value", field.Text);
                            writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
                            {
                        field.Style.Width,
                        field.Style.Height,
                        field.Style.ZIndex,
                        field.IsVisible ? string.Empty : "display:none;"
                            }));
                            return;
                        }
                    }
                    else
                    {
                        writer.WriteAttributeString("value", "");
                        // Example: width 120, height 40, z-index 3 on a visible image gives
                        // width:120px;height:40px;z-index:3;background-repeat: no-repeat; before
                        // the image URL is appended.
                        string text = string.Format("width:{0}px;height:{1}px;z-index:{2};background-repeat: no-repeat;{3}", new object[]
                        {
                field.Style.Width,
                field.Style.Height,
                field.Style.ZIndex,
                field.IsVisible ? string.Empty : "display:none;"
                        });
                        // The background points at DisplayImage.axd with the image's ImageId as
                        // resourceId, and the value attribute stays empty.
                        text = string.Concat(new object[]
                        {
                    text,
                    "background-image:url(DisplayImage.axd?resourceId=",
                    ((ImageField)field).ImageId,
                    ");"
                        });
                        writer.WriteAttributeString("style", text);
                        return;
                    }
                }
                else
                {
                    writer.WriteAttributeString("value", field.Text);
                    writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
                    {
                field.Style.Width,
                field.Style.Height,
                field.Style.ZIndex,
                field.IsVisible ? string.Empty : "display:none;"
                    }));
                    return;
                }
            }
            else
            {
                writer.WriteAttributeString("value", field.Text);
                writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
                {
            field.Style.Width,
            field.Style.Height,
            field.Style.ZIndex,
            field.IsVisible ? string.Empty : "display:none;"
                }));
                // Among the non-input fields, only buttons receive a tabindex.
                writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
                return;
            }
        }

        /// <summary>
        /// Narrows only the emitted width, while the outer control element keeps the full style
        /// width. Hyperlink and file-upload fields lose 65 px and date fields 23 px, so a 200 px
        /// date field is written as 177 px.
        /// </summary>
        void RenderField(XmlTextWriter writer, TextField field, string value)
        {
            int width = field.Style.Width;
            if (field is HyperlinkField || field is FileUploadField)
            {
                width -= 65;
            }

            if (field is DateField)
            {
                width -= 23;
            }

            if (field is CheckBoxField)
            {
                // Normalizes checkbox values to the two Boolean strings. Null, empty or "false" in
                // any case gives "False". Anything else, such as "1" or "on", gives "True".
                value = (string.IsNullOrEmpty(value) || bool.FalseString.Equals(value, StringComparison.OrdinalIgnoreCase)) ? bool.FalseString : bool.TrueString;
            }

            writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
            writer.WriteAttributeString("required", field.IsRequired.ToString());
            writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
            writer.WriteAttributeString("value", value);
            writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
            {
                width,
                field.Style.Height,
                field.Style.ZIndex,
                field.IsVisible ? string.Empty : "display:none;"
            }));
            writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
            writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());

            // Only file-upload and hyperlink fields carry their field name as an extra attribute.
            if (typeof(FileUploadField).IsInstanceOfType(field) ||
                typeof(HyperlinkField).IsInstanceOfType(field))
            {
                writer.WriteAttributeString("name", field.Name);
            }
        }

        /// <summary>
        /// Writes the text-field attributes with the file name as the value. It then adds the file
        /// id, the default flag as 1 or 0, and the id of the resolver's activity instance, which
        /// therefore must not be null.
        /// </summary>
        void RenderField(XmlTextWriter writer, FileUploadField field, string fileName, string fileId, bool isDefault)
        {
            RenderField(writer, (TextField)field, fileName);
            writer.WriteAttributeString("fileid", fileId);
            writer.WriteAttributeString("isdefault", isDefault ? "1" : "0");
            writer.WriteAttributeString("activityInstanceId", _defaultValueResolver.ActivityInstance.Id.ToString());
        }

        /// <summary>
        /// Reached only for filtered lists. The style width is written unchanged. With a table data
        /// source it also writes the command text and, when a first relation exists, the parent
        /// field's name and the relation's destination column.
        /// </summary>
        void RenderField(XmlTextWriter writer, FilteredListField field, object value, string text, object filteringValue)
        {
            int width = field.Style.Width;

            writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
            writer.WriteAttributeString("required", field.IsRequired.ToString());
            writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
            writer.WriteAttributeString("value", value == null ? string.Empty : value.ToString());
            writer.WriteAttributeString("text", text);
            writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
            {
                width,
                field.Style.Height,
                field.Style.ZIndex,
                field.IsVisible ? string.Empty : "display:none;"
            }));
            writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
            writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
            writer.WriteAttributeString("columnname", field.DataTextField);

            DbTableDataSourceDefinition dataSource = field.DataSource as DbTableDataSourceDefinition;
            if (dataSource != null)
            {
                writer.WriteAttributeString("combosource", dataSource.CommandText);
                if (field.IsFiltered)
                {
                    // Only the first relation is used, here and in the filtered enumerators, so a
                    // source with several relations is paired with its parent through that one
                    // alone.
                    var relation = dataSource.Relations.FirstOrDefault();
                    if (relation != null)
                    {
                        writer.WriteAttributeString("filtercombo", field.FilteringField.Field.Name);
                        writer.WriteAttributeString("filtercolumn", relation.DestinationFieldName);
                    }
                }
            }


            // Advanced combos get no inline items. Every other filtered list gets them from
            // EnumerateFilteredDataSource.
            if (!(field is AdvancedComboField))
            {
                EnumerateFilteredDataSource(writer, field, value, filteringValue);
            }
        }

        /// <summary>
        /// Plain list rendering. Advanced, SP and dynamic-method combos lose 16 px of width and get
        /// no inline items. Every other list kind has its items listed by EnumerateDataSource after
        /// its attributes are written.
        /// </summary>
        void RenderField(XmlTextWriter writer, ListField field, object value, string text)
        {
            int width = field.Style.Width;

            if (field is AdvancedComboField || field is SPComboField || field is DynamicMethodComboField)
            {
                width -= 16;
            }

            writer.WriteAttributeString("disabled", field.IsDisabled.ToString());
            writer.WriteAttributeString("required", field.IsRequired.ToString());
            writer.WriteAttributeString("toupdate", field.IsUpdatable.ToString());
            writer.WriteAttributeString("value", value == null ? string.Empty : value.ToString());
            writer.WriteAttributeString("text", text);
            writer.WriteAttributeString("style", string.Format("width:{0}px;height:{1}px;z-index:{2};{3}", new object[]
            {
                width,
                field.Style.Height,
                field.Style.ZIndex,
                field.IsVisible ? string.Empty : "display:none;"
            }));
            writer.WriteAttributeString("tabindex", field.TabOrder.ToString());
            writer.WriteAttributeString("type", WfUtil.GetFormFieldTypeId(field).ToString());
            writer.WriteAttributeString("columnname", field.DataTextField);

            DbTableDataSourceDefinition dataSource = field.DataSource as DbTableDataSourceDefinition;
            if (dataSource != null)
            {
                // Only table data sources expose command text here. Other source kinds write no
                // combosource at this point.
                writer.WriteAttributeString("combosource", dataSource.CommandText);
            }

            if (!(field is AdvancedComboField) && !(field is SPComboField) && !(field is DynamicMethodComboField))
            {
                EnumerateDataSource(writer, field, value);
            }

            // SP combos with a database data source get the field Id as their combosource.
            if (field is SPComboField &&
                ((DataBoundField)field).DataSource is DbDataSourceDefinition)
            {
                writer.WriteAttributeString("combosource", field.Id.ToString());
            }
        }

        /// <summary>
        /// Always writes a blank first item with value 0. It then lists rows only when the parent
        /// value is neither null nor DBNull, so with no parent selection the list holds only the
        /// blank item. The cast requires a table data source and throws InvalidCastException
        /// otherwise.
        /// </summary>
        void EnumerateFilteredDataSource(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
        {
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;

            //Add blank first line item for Dropdownlist
            writer.WriteStartElement("subItem", null);
            writer.WriteAttributeString("value", "0");
            writer.WriteAttributeString("text", string.Empty);
            writer.WriteAttributeString("selected", "0");
            writer.WriteEndElement();

            if (filteringValue != null && !DBNull.Value.Equals(filteringValue))
            {
                switch (dataSource.ReturnType)
                {
                    // The source's return type picks between listing a DataSet and streaming a
                    // reader; both apply the same relation filter.
                    case DbReturnType.DataSetTable:
                        EnumerateFilteredDataSet(writer, field, selectedValue, filteringValue);
                        break;
                    case DbReturnType.Reader:
                        EnumerateFilteredDataReader(writer, field, selectedValue, filteringValue);
                        break;
                    default:
                        // Thrown only when there is a parent value, because the switch is not
                        // reached without one.
                        throw new NotSupportedException("The specified return type is not supported for filtered combobox.");
                }
            }
        }

        /// <summary>
        /// Loads items for a plain list field. Combo boxes get a blank first item with value 0;
        /// other list kinds do not. Table sources run through IDbTableDataSourceExecutor, sorted by
        /// the bracketed DataSortField. Other database sources run their command unsorted. A source
        /// that is not a database definition throws, and return types other than Reader and
        /// DataSetTable emit no items.
        /// </summary>
        private void EnumerateDataSource(XmlTextWriter writer, ListField field, object selectedValue)
        {
            IDataSourceDefinition dataSource = field.DataSource;
            if (dataSource is DbDataSourceDefinition && field is SPComboField)
            {
                writer.WriteCData(selectedValue as string);
                return;
            }

            if (field is ComboBoxField)
            {
                //Add blank first line item for Dropdownlist
                writer.WriteStartElement("subItem", null);
                writer.WriteAttributeString("value", "0");
                writer.WriteAttributeString("text", string.Empty);
                writer.WriteAttributeString("selected", "0");
                writer.WriteEndElement();
            }

            DbDataSourceDefinition dbDataSource = dataSource as DbDataSourceDefinition;
            if (dbDataSource == null)
            {
                // Thrown after the blank combo item has already been written to the open Item
                // element.
                throw new Exception("Unknown IDataSourceDefinition");
            }

            if (dbDataSource is DbTableDataSourceDefinition)
            {
                // The executor must implement the table interface. Otherwise InvalidCastException
                // is thrown before any query runs.
                var executor = dbDataSource.GetExecutor() as IDbTableDataSourceExecutor;
                if (executor == null)
                {
                    throw new InvalidCastException();
                }

                if (dbDataSource.ReturnType == DbReturnType.Reader)
                {
                    // DataSortField is wrapped in brackets, so a sort field named Name orders by
                    // [Name]. The using block disposes the reader after every row has been
                    // written.
                    using (IDataReader reader = executor.Execute(orderBy: $"[{field.DataSortField}]"))
                    {
                        // Fill Reader
                        EnumerateDataReader(writer, reader, field, selectedValue);
                    }
                }
                else if (dbDataSource.ReturnType == DbReturnType.DataSetTable)
                {
                    // Fill Data Set
                    var dataSet = executor.Execute(orderBy: $"[{field.DataSortField}]");
                    EnumerateDataSet(writer, dataSet, field, selectedValue);
                }
            }
            else
            {
                // Non-table database sources need a DbDataSourceExecutor and are executed without
                // a sort clause.
                var executor = dbDataSource.GetExecutor() as DbDataSourceExecutor;
                if (executor == null)
                {
                    throw new InvalidCastException();
                }

                if (dbDataSource.ReturnType == DbReturnType.Reader)
                {

#pragma warning disable CS0618
                    using (IDataReader reader = executor.Execute())
#pragma warning restore CS0618
                    {
                        // Fill Reader
                        EnumerateDataReader(writer, reader, field, selectedValue);
                    }
                }
                else if (dbDataSource.ReturnType == DbReturnType.DataSetTable)
                {
#pragma warning disable CS0618
                    DataSet dataSet = executor.Execute();
#pragma warning restore CS0618
                    // Fill Data Set
                    EnumerateDataSet(writer, dataSet, field, selectedValue);
                }
            }
        }

        /// <summary>
        /// Writes one subItem per row. The item value comes from DataValueField, or from a fldId
        /// column when DataValueField is null. An item is marked selected when its string form
        /// equals the selected value's, so an int 7 and a string "7" match.
        /// </summary>
        void EnumerateDataReader(XmlTextWriter writer, IDataReader reader, ListField field, object selectedValue)
        {
            while (reader.Read())
            {
                object value = null;

                writer.WriteStartElement("subItem", null);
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
                // Every item carries the list field's own style class.
                writer.WriteAttributeString("class", field.Style.ClassName);

                // A null selection marks every item with 0, so nothing is preselected.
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
        /// Builds a relation filter from the data source's first relation, the parent list's
        /// DataValueField and the parent value, then orders by [TableName].[DataSortField]. It
        /// requires at least one relation and a parent field that is a ListField.
        /// </summary>
        void EnumerateFilteredDataReader(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
        {
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;
            ListField filteringListField = field.FilteringField.Field as ListField;
            DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault();
            IDbTableDataSourceExecutor executor = (IDbTableDataSourceExecutor)dataSource.GetExecutor();
            DbDataSourceRelationExecutionFilter filter = new DbDataSourceRelationExecutionFilter();
            filter.Add(relation.Name, filteringListField.DataValueField, filteringValue);

            // The sort is table-qualified, e.g. table Cities and sort field Name give
            // [Cities].[Name].
            using (IDataReader reader = executor.ExecuteWithRelations(filter, string.Format("[{0}].[{1}]", dataSource.TableName, field.DataSortField)))
            {
                EnumerateDataReader(writer, reader, field, selectedValue);
            }
        }

        /// <summary>
        /// CreateDataReader walks every table of the set in order, so rows from all tables become
        /// items. Unlike the reader path, there is no fldId fallback and no class attribute.
        /// </summary>
        void EnumerateDataSet(XmlTextWriter writer, DataSet dataSet, ListField field, object selectedValue)
        {
            using (DataTableReader reader = dataSet.CreateDataReader())
                while (reader.Read())
                {
                    object value = reader[field.DataValueField];

                    writer.WriteStartElement("subItem", null);
                    writer.WriteAttributeString("value", value.ToString());
                    // The text column is cast directly to string rather than converted with
                    // ToString.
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

        /// <summary>
        /// Uses the same relation filter and sort as the reader path, but the executor returns a
        /// DataSet, which EnumerateDataSet then lists.
        /// </summary>
        void EnumerateFilteredDataSet(XmlTextWriter writer, FilteredListField field, object selectedValue, object filteringValue)
        {
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)field.DataSource;
            ListField filteringListField = field.FilteringField.Field as ListField;
            DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault();
            IDbTableDataSourceExecutor executor = (IDbTableDataSourceExecutor)dataSource.GetExecutor();
            DbDataSourceRelationExecutionFilter filter = new DbDataSourceRelationExecutionFilter();
            filter.Add(relation.Name, filteringListField.DataValueField, filteringValue);
            DataSet dataSet = executor.ExecuteWithRelations(filter, string.Format("[{0}].[{1}]", dataSource.TableName, field.DataSortField));
            EnumerateDataSet(writer, dataSet, field, selectedValue);
        }

        /// <summary>
        /// Opens the outer element, named column for multiple forms and control otherwise,
        /// positioned absolutely from the field style. Example: left 10, top 20, width 150, z-index
        /// 1 gives position:absolute;left:10px;top:20px;width:150px;z-index:1;. The element stays
        /// open until the second EndField in RenderFieldCollection.
        /// </summary>
        void StartControlField(XmlTextWriter writer, FormField field)
        {

            writer.WriteStartElement(field.Form.IsMultiple ? "column" : "control", null);
            writer.WriteAttributeString("style", string.Format("position:absolute;left:{0}px;top:{1}px;width:{2}px;z-index:{3};", new object[]
            {
                field.Style.Left,
                field.Style.Top,
                field.Style.Width,
                field.Style.ZIndex
            }));
            // Visibility is also carried separately as show, alongside the display:none style that
            // the inner Item gets for hidden fields.
            writer.WriteAttributeString("show", field.IsVisible.ToString());
        }

        /// <summary>
        /// Opens the Item element that the RenderField overloads add attributes to. The writer
        /// accepts attributes only before the element's first child, so all of them must come
        /// before any subItem.
        /// </summary>
        void StartItemField(XmlTextWriter writer, FormField field)
        {
            writer.WriteStartElement("Item", null);
            writer.WriteAttributeString("id", field.Name);
            writer.WriteAttributeString("fieldId", field.Id.ToString());
            // The class attribute is left out entirely when the style has no class name.
            if (field.Style.ClassName != null)
            {
                writer.WriteAttributeString("class", field.Style.ClassName);
            }
            writer.WriteAttributeString("title", field.Tooltip);
        }

        void EndField(XmlTextWriter writer)
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// Resolves a text field's value in steps, each able to replace the last: instance lookup,
        /// defaults when data is missing, the data row's column, then a default when the value is
        /// empty or the field is overwritable. The result starts as an empty string, and a DateTime
        /// value is formatted as text at the end.
        /// </summary>
        private object GetFieldValue(InputField ff, int index)
        {
            object value = string.Empty;

            // Instance mode returns at once. With index -1, meaning no instance rows, it falls
            // through to the defaults below.
            if (_data == null && _inputData != null && index >= 0)
            {
                return GetFieldValueFromInput(ff, index);
            }

            // Defaults apply when there is no data view, when it has no rows, or for the new row
            // (index -1) when a cache was given. With _data set, index -1 and no cache, this step
            // is skipped, and an empty string is not replaced later unless the field is
            // overwritable.
            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1 && _cookedDefaultValues != null))
            {
                if (ff.DefaultValue != null)
                {
                    // For the new row, each default is resolved once per field Id and then reused
                    // from the cache. The ContainsKey test also keeps Add from throwing for an Id
                    // that is already stored.
                    if (index == -1 && _cookedDefaultValues != null)
                    {
                        if (_cookedDefaultValues.ContainsKey(ff.Id))
                        {
                            value = _cookedDefaultValues[ff.Id];
                        }
                        else
                        {
                            value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                            _cookedDefaultValues.Add(ff.Id, value);
                        }
                    }
                    else
                    {
                        value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                    }
                }
            }

            // Column names match case-insensitively. A missing column leaves whatever default was
            // set above.
            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                value = _data[index][ff.DbFieldName];
            }

            // Null, DBNull or an overwritable field takes a freshly resolved default, bypassing
            // the cache. So an overwritable field with a DefaultValue always shows the default,
            // never the stored column.
            if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
            {
                if (ff.DefaultValue != null)
                {
                    value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                }
            }

            if (ff is DateField && value is DateTime)
            {
                value = FormatDateOut((DateTime)value);
            }

            return value;
        }

        /// <summary>
        /// Text fields read the instance by DbFieldName, which GetFieldInstanceData matches against
        /// a text field's column and returns its value.
        /// </summary>
        private object GetFieldValueFromInput(InputField ff, int index)
        {
            return GetFieldInstanceData(_inputData.Rows[index], ff.DbFieldName);
        }

        /// <summary>
        /// List values use the secondary column name, which GetFieldInstanceData maps to the list
        /// instance's Value, or DBNull when that is null.
        /// </summary>
        private object GetFieldValueFromInput(ListField ff, int index)
        {
            return GetFieldInstanceData(_inputData.Rows[index], ff.DbSecondaryFieldName);
        }

        /// <summary>
        /// Display text comes from the DbFieldName lookup, which returns the list instance's
        /// TextValue, or an empty string when it is null or nothing matches.
        /// </summary>
        private string GetFieldTextFromInput(ListField ff, int index, object value)
        {
            string text = string.Empty;
            text = GetFieldInstanceData(_inputData.Rows[index], ff.DbFieldName).ToString();
            return text;
        }

        /// <summary>
        /// Same step order as the text-field overload, but on DbSecondaryFieldName and with no date
        /// formatting. The starting value is a typed zero for DbSecondaryFieldType, e.g. 0 for
        /// Int32. Because that is not null, the last default step fires only for overwritable
        /// fields or a null/DBNull column, and with nothing else applying the selection stays 0.
        /// </summary>
        private object GetFieldValue(ListField ff, int index)
        {
            object value = GetDefaultValueFromDbType(ff.DbSecondaryFieldType);


            if (_data == null && _inputData != null && index >= 0)
            {
                return GetFieldValueFromInput(ff, index);
            }

            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1 && _cookedDefaultValues != null))
            {
                if (ff.DefaultValue != null)
                {
                    // The cache is shared across field kinds and keyed only by field Id, so a
                    // list's cached entry holds its value, not its text.
                    if (index == -1 && _cookedDefaultValues != null)
                    {
                        if (_cookedDefaultValues.ContainsKey(ff.Id))
                        {
                            value = _cookedDefaultValues[ff.Id];
                        }
                        else
                        {
                            value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                            _cookedDefaultValues.Add(ff.Id, value);
                        }
                    }
                    else
                    {
                        value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                    }
                }
            }

            // List selections come from the secondary column; the display text comes separately
            // from DbFieldName.
            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbSecondaryFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                value = _data[index][ff.DbSecondaryFieldName];
            }

            if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
            {
                if (ff.DefaultValue != null)
                {
                    value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                }
            }

            return value;
        }

        /// <summary>
        /// Mirrors GetFieldValue on DbFieldName, but default text is looked up from the data source
        /// by the already resolved value. The default step runs for index -1 whether or not a cache
        /// exists. A null or missing text ends as an empty string.
        /// </summary>
        private string GetFieldText(ListField ff, int index, object value)
        {
            object text = string.Empty;

            if (_data == null && _inputData != null && index >= 0)
            {
                return GetFieldTextFromInput(ff, index, value);
            }

            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1))
            {
                if (ff.DefaultValue != null)
                {
                    text = GetDefaultText(ff, value);
                }
            }

            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                text = _data[index][ff.DbFieldName];
            }

            // An overwritable field always replaces stored text with the looked-up default text,
            // which keeps text and value in step with the overwritten value.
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
        /// Same flow as the ListField overload. Because ff is typed as SPComboField, the call below
        /// binds to the stored-command overload of GetDefaultText.
        /// </summary>
        private string GetFieldText(SPComboField ff, int index, object value)
        {
            object text = string.Empty;

            if (_data == null && _inputData != null && index >= 0)
            {
                return GetFieldTextFromInput(ff, index, value);
            }

            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1))
            {
                if (ff.DefaultValue != null)
                {
                    text = GetDefaultText(ff, value);
                }
            }

            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                text = _data[index][ff.DbFieldName];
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
        /// isDefault stays true unless the data row holds the file column. It is also cleared when
        /// the final value is null. An overwritable field keeps isDefault false even when its value
        /// is replaced by the default. Input-instance mode returns the instance's file id, or null
        /// when it has none, and isDefault false.
        /// </summary>
        private object GetFieldValue(FileUploadField ff, int index, out bool isDefault)
        {
            isDefault = true;
            object value = string.Empty;

            if (_data == null && _inputData != null && index >= 0)
            {
                // The instance keeps the file id apart from its value, which is the file name.
                var instance = _inputData.Rows[index][ff.Name] as FileUploadFieldInstance;
                // In instance mode an upload is never reported as a default, whatever the instance
                // holds.
                isDefault = false;
                // Guid.Empty counts as no attachment and yields null, which RenderFieldCollection
                // writes as an empty fileid.
                return instance == null || instance.AttachmentId == Guid.Empty ? null : (object)instance.AttachmentId;
            }

            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1 && _cookedDefaultValues != null))
            {
                if (ff.DefaultValue != null)
                {
                    if (index == -1 && _cookedDefaultValues != null)
                    {
                        if (_cookedDefaultValues.ContainsKey(ff.Id))
                        {
                            value = _cookedDefaultValues[ff.Id];
                        }
                        else
                        {
                            value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                            _cookedDefaultValues.Add(ff.Id, value);
                        }
                    }
                    else
                    {
                        value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                    }
                }
            }

            // The file id lives in the secondary column. Finding that column marks the value as
            // stored rather than defaulted, even when it later turns out null.
            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbSecondaryFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                value = _data[index][ff.DbSecondaryFieldName];
                isDefault = false;
            }

            if (value == null || DBNull.Value.Equals(value) || ff.IsOverwritable)
            {
                if (ff.DefaultValue != null)
                {
                    value = _defaultValueResolver.GetDefaultValue(ff.DefaultValue);
                }
            }

            isDefault = isDefault && value != null;
            return value;
        }

        /// <summary>
        /// The file name. In instance mode it comes through the InputField overload of
        /// GetFieldValueFromInput, keyed by DbFieldName, and may be null. Otherwise it follows the
        /// list-text flow on DbFieldName, with defaults from GetDefaultText(FileUploadField).
        /// </summary>
        private string GetFieldText(FileUploadField ff, int index, object value)
        {
            object text = string.Empty;

            if (_data == null && _inputData != null && index >= 0)
            {
                return GetFieldValueFromInput(ff, index)?.ToString();
            }

            if (_data == null || (_data != null && _data.Count == 0)
                || (_data != null && index == -1))
            {
                if (ff.DefaultValue != null)
                {
                    text = GetDefaultText(ff, value);
                }
            }

            if (_data != null && _data.Count > 0 && index >= 0
                && _data.Columns.Contains(ff.DbFieldName, StringComparer.InvariantCultureIgnoreCase))
            {
                text = _data[index][ff.DbFieldName];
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
        /// Formats with the current globalization date pattern. If formatting throws, the message
        /// is logged and an empty string is returned, so a bad pattern blanks date fields instead
        /// of stopping the render.
        /// </summary>
        private string FormatDateOut(DateTime dateTime)
        {
            string selectedDate = string.Empty;
            try
            {
                selectedDate = dateTime.ToString(GlobalizationInfo.Current.DateFormat);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message);
            }
            return selectedDate;
        }

        private string GetDefaultText(SPComboField spComboField, object value)
        {
            string text = string.Empty;
            var dataSource = spComboField.DataSource as DbDataSourceDefinition;
            if (dataSource == null && dataSource.CommandType != CommandType.StoredProcedure)
            {
                throw new Exception("Unknown IDataSourceDefinition");
            }

            var executor = dataSource.GetExecutor() as DbDataSourceExecutor;
            if (executor == null)
            {
                throw new InvalidCastException();
            }

            DataSourceExecutionContext context = new DataSourceExecutionContext();

            foreach (var parameter in dataSource.Parameters)
            {
                if (parameter.ParameterName.Equals("@fieldValue", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Parameters are keyed by their declared names, so a command with no
                    // @fieldValue parameter runs with all parameters null.
                    context.ExecutionParameters[parameter.ParameterName] = value;
                }
                else
                {
                    context.ExecutionParameters[parameter.ParameterName] = DBNull.Value;
                }
            }

            if (dataSource.ReturnType == DbReturnType.Reader)
            {
                using (IDataReader reader = executor.Execute(context))
                {

                    if (reader.Read())
                    {
                        text = reader[spComboField.DataTextField].ToString();
                    }
                }
            }
            else if (dataSource.ReturnType == DbReturnType.DataSetTable)
            {
                var ds = executor.Execute(context);

                // Only the first row of the first table is read; additional rows or tables are
                // ignored.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    text = ds.Tables[0].Rows[0][spComboField.DataTextField].ToString();
                }
            }

            return text;
        }

        /// <summary>
        /// Finds the display text for a value by passing a filter that maps DataValueField to the
        /// value, then reading DataTextField from the first row returned. Non-table sources, no
        /// rows, or another return type give an empty string. For value 3, the text of the first
        /// returned row is used.
        /// </summary>
        string GetDefaultText(ListField listField, object value)
        {
            string text = string.Empty;
            DbTableDataSourceDefinition dataSource = listField.DataSource as DbTableDataSourceDefinition;
            if (dataSource == null)
            {
                return text;
            }

            IDbTableDataSourceExecutor executor = dataSource.GetExecutor() as IDbTableDataSourceExecutor;
            if (executor == null)
            {
                throw new InvalidCastException();
            }

            Dictionary<string, object> filters = new Dictionary<string, object>();
            filters.Add(listField.DataValueField, value);

            if (dataSource.ReturnType == DbReturnType.Reader)
            {
                using (IDataReader reader = executor.Execute(filters))
                {
                    if (reader.Read())
                    {
                        text = reader[listField.DataTextField].ToString();
                    }
                }
            }
            else if (dataSource.ReturnType == DbReturnType.DataSetTable)
            {
                var ds = executor.Execute(filters);
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    text = ds.Tables[0].Rows[0][listField.DataTextField].ToString();
                }
            }

            return text;
        }

        /// <summary>
        /// Derives the default file name from the field's default expression. Every ".value" is
        /// removed from its text, the remainder becomes an object expression, and the resolver's
        /// result is used only when it is a string; any other result gives an empty string.
        /// </summary>
        string GetDefaultText(FileUploadField fileUploadFiled, object value)
        {
            string text = null;

            SqExpression expr = SqExpression.Object(fileUploadFiled.DefaultValue.ToString().Replace(".value", string.Empty));
            text = _defaultValueResolver.GetDefaultValue(expr) as string;

            if (text == null)
            {
                text = string.Empty;
            }

            return text;
        }

        /// <summary>
        /// Scans the row's field instances for the first whose column name matches, ignoring case.
        /// Text fields match on DbFieldName and return their value, with dates formatted. List
        /// fields match on DbSecondaryFieldName for the value (DBNull when null) or on DbFieldName
        /// for the display text (empty when null). Non-input fields are skipped, and no match
        /// returns an empty string.
        /// </summary>
        public object GetFieldInstanceData(FormInstanceRow item, string columnName)
        {
            foreach (InputFieldInstance ffItem in item)
            {
                InputField field = ffItem.Field as InputField;
                if (field != null)
                {
                    if (field is TextField)
                    {
                        // The secondary-name test runs before the text-name test, so a list whose
                        // two names are equal returns its value, never its text.
                        if (string.Compare(field.DbFieldName, columnName, true) == 0)
                        {
                            object value = ffItem.Value;
                            if (field is DateField && value is DateTime)
                            {
                                value = FormatDateOut((DateTime)value);
                            }

                            return value;
                        }
                    }
                    else if (field is ListField)
                    {
                        if (string.Compare(((ListField)field).DbSecondaryFieldName, columnName, true) == 0)
                        {
                            ListFieldInstance item1 = ffItem as ListFieldInstance;
                            if (item1 == null)
                            {
                                // A matching list field whose instance is not a ListFieldInstance
                                // is skipped, and the scan continues with the next instance.
                                continue;
                            }

                            if (item1.Value == null)
                            {
                                return DBNull.Value;
                            }
                            else
                            {
                                return item1.Value;
                            }
                        }
                        else if (string.Compare(((ListField)field).DbFieldName, columnName, true) == 0)
                        {
                            ListFieldInstance item1 = ffItem as ListFieldInstance;
                            if (item1 != null)
                            {
                                if (item1.TextValue == null)
                                {
                                    return string.Empty;
                                }
                                else
                                {
                                    return item1.TextValue;
                                }
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the typed starting value for a list field's secondary column. String types give an
        /// empty string, and numeric types give zero of a matching type. Every date and time type,
        /// including DateTimeOffset, gives default(DateTime), and Guid gives Guid.Empty. Binary,
        /// Object, Xml and unlisted types give null. Currency and VarNumeric give a double rather
        /// than a decimal.
        /// </summary>
        private object GetDefaultValueFromDbType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return string.Empty;

                case DbType.Binary:
                    return null;

                case DbType.Boolean:
                    return typeof(bool);

                case DbType.Byte:
                    return (Byte)0;

                case DbType.Currency:
                case DbType.Double:
                    return (Double)0;

                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                case DbType.DateTime2:
#pragma warning disable S4049
                case DbType.DateTimeOffset:
#pragma warning restore S4049
                    return default(DateTime);

                case DbType.Decimal:
                    return 0.0m;

                case DbType.Guid:
#pragma warning disable S4049
#pragma warning disable S3604
                    return default(Guid);
#pragma warning restore S3604
#pragma warning restore S4049

                case DbType.Int16:
                    return (Int16)0;

                case DbType.Int32:
                    return (Int32)0;

                case DbType.Int64:
                    return (Int64)0;

                case DbType.Object:
                    return null;

                case DbType.SByte:
                    return (sbyte)0;

                case DbType.Single:
                    return (float)0;

                case DbType.UInt16:
                    return (UInt16)0;

                case DbType.UInt32:
                    return (UInt32)0;

                case DbType.UInt64:
                    return (UInt64)0;

                case DbType.VarNumeric:
                    return (double)0;

                case DbType.Xml:
                    return null;

                default:
                    return null;
            }
        }

        #endregion
    }
}
