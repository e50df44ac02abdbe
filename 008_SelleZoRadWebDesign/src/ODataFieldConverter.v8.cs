using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;
using SelleZo.Rad.Web.UI.ODataSource.Filters;
using System.Windows.Forms.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Lists field names of one model from the OData data source bound to the edited control. Free
    /// text is still accepted.
    /// </summary>
    public class ODataFieldConverter : TypeConverter
    {
        string _modelName;
        /// <summary>
        /// Gets model name.
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
        }

        /// <summary>
        /// ODataFieldConverter constructor.
        /// </summary>
        /// <param name="modelName">The name of the model whose fields are listed.</param>
        public ODataFieldConverter(string modelName)
        {
            _modelName = modelName;
        }

        /// <summary>
        /// Method relevant for the converter.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext object.</param>
        /// <param name="sourceType">Type object.</param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return false;
        }

        /// <summary>
        /// Method relevant for the converter.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext object.</param>
        /// <param name="culture">CultureInfo object.</param>
        /// <param name="value">The object that should be converted.</param>
        /// <returns>Returns converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return string.Empty;

            // Only exact string values are passed through, and a null value becomes an empty
            // string.
            if (value.GetType() == typeof(string))
                return (string)value;

            throw GetConvertFromException(value);
        }

        ///<summary>Gets the collection of legal values for the specified columns.</summary>
        ///<returns>A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"></see> that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            string[] items = null;

            if (context != null)
            {
                IComponent component = context.Instance as IComponent;
                if (component != null)
                {
                    ISite site = component.Site;
                    if (site != null)
                    {
                        IDesignerHost designerHost = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                        if (designerHost != null)
                        {
                                // The designer must implement IODataBoundDesigner, or
                                // GetDataSource returns null and the list stays empty.
                                IDesigner designer = designerHost.GetDesigner(component);
                                var dataSource = GetDataSource(designer);
                                if (dataSource != null)
                                {
                                    // If no model ID matches, Find returns null and no fields
                                    // are listed.
                                    var foundItem = dataSource.Schema.Find(p => p.ModelID == this.ModelName);
                                    List<DataModelField> fields = foundItem != null ? foundItem.Fields : new List<DataModelField>();

                                    items = new string[fields.Count];
                                    for (int i = 0; i < fields.Count; i++)
                                    {
                                            // Each field is cast to EntryBase to read its name, so
                                            // a field that is not an EntryBase causes a
                                            // NullReferenceException.
                                            items[i] = (fields[i] as EntryBase).FieldName;
                                    }
                                }

                                
                        }
                    }
                }
            }

            // Items is null when any lookup step fails, which gives an empty collection.
            return new StandardValuesCollection(items);
        }

        /// <summary>
        /// Gets a value indicating whether the collection of standard values returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"></see> is an exclusive list. 
        /// </summary>
        /// <returns>
        /// true if the collection returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"></see> is an exhaustive list of possible values or false if other values are possible. 
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // The list is not exclusive, so names that are not in it can be typed in.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
        /// </summary>
        /// <returns>
        /// true if <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"></see> should be called to find a common set of values the object supports; otherwise, false.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Values are only offered when the edited object is a component, since a site is
            // needed to reach the designer.
            if (context != null && context.Instance is IComponent)
                return true;

            return false;
        }

        private RadODataDataSource GetDataSource(IDesigner dataBoundControlDesigner)
        {
            //Cast the control's designer to IODataBoundDesigner interface.
            if (dataBoundControlDesigner is IODataBoundDesigner)
                return (dataBoundControlDesigner as IODataBoundDesigner).ODataSourceControl;

            return null;
        }
    }
}
