using SelleZo.Sequence.Data.Modeling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Web.UI.Controls.Metadata;
using System.Web.UI.WebControls;
using System.Web.UI.Design.WebControls;
using SelleZo.Sequence.Web.UI.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel.Design.Serialization;

namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Design;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.Design.WebControls;
    using System.Web.UI.WebControls;

	using SelleZo.Sequence.Forms.Design;
	using SelleZo.Sequence.Forms.Design.Utility;
	using SelleZo.Sequence.Web.UI.Controls.Metadata;

    /// <summary>
    /// Provides the data field names of the entity data source a control is bound to.
    /// </summary>
    public class DataFieldConverter : System.Web.UI.Design.DataFieldConverter
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFieldConverter"/> class.
        /// </summary>
        public DataFieldConverter()
        {
        }

        /// <summary>
        /// Gets a value indicating whether to use only primitive field to populate the standard value collection.
        /// </summary>
        /// <value>
        /// 	<c>true</c> to use only primitive fields; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool UsePrimitiveFieldsOnly { get { return false; } }

        /// <summary>
        /// Returns a value indicating whether this converter can convert an object in the given source type to a string using the specified context.
        /// </summary>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type you want to convert from.</param>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // ListItem is accepted so values chosen from the drop-down list, which carry the
            // display text and the field name separately, can be converted back.
            return sourceType == typeof(String) || sourceType == typeof(ListItem);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object"/> to convert.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that represents the converted value.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value becomes an empty string, which the data field setter treats as "no
            // binding".
            if (value == null)
            {
                return String.Empty;
            }

            Type valueType = value.GetType();
            if (valueType == typeof(ListItem))
            {
                return ((ListItem)value).Value;
            }
            else if (valueType == typeof(String))
            {
                string name = (string)value;
                // Dependent fields are shown indented with a "...." prefix beneath the field they
                // depend on. Stripping the four characters gives the stored name, so "....City" is
                // stored as "City".
                if (name.StartsWith("...."))
                    name = name.Substring(4);
                return name;
            }

            throw GetConvertFromException(value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(String) || destinationType == typeof(ListItem);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string text = value as string;
            if (destinationType == typeof(ListItem))
            {
                if (text == null)
                {
                    // A null value is shown as "(None)" with an empty value, matching what
                    // SetDataFieldCallback treats as "unbind".
                    return new ListItem("(None)", string.Empty);
                }
                string valueText = text;
                if (text.StartsWith("...."))
                {
                    valueText = text.Substring(4);
                }
                else if (text == "(None)")
                {
                    valueText = string.Empty;
                }

                return new ListItem(text, valueText);
            }
            if (destinationType == typeof(string))
            {
                return text;
            }
            // Any destination type other than string or ListItem is rejected.
            throw GetConvertFromException(value);
        }

        /// <summary>
        /// Returns a collection of standard values for the data type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"/> that holds a standard set of valid values, or null.
        /// </returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Without an entity schema the base converter's list is used.
            IEntityDataSourceViewSchema schema = GetSchema(context);
            if (schema == null)
                return base.GetStandardValues(context);

            List<string> values = new List<string>();
            // Keys are case-insensitive, so fields differing only in letter case collapse into one
            // entry. Entry order is what the list shows: each key is followed by its indented
            // dependent fields.
            Dictionary<string, List<string>> propMap = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            IEntityDataSourceFieldSchema[] fields = schema.GetProperties();
            if (fields != null)
            {
                if (UsePrimitiveFieldsOnly)
                {
                    foreach (IEntityDataSourceFieldSchema field in fields)
                    {
                        var property = field.Property;
                        if (!property.IsAssociation)
                            values.Add(property.Name);
                    }
                }
                else
                {
                    foreach (IEntityDataSourceFieldSchema field in fields)
                    {
                        var property = field.Property;

                        // Get the association properties first (if any)
                        if (property.IsAssociation)
                        {
                            // An association keeps any fields already collected under it, whether
                            // they were seen before or after it.
                            if (!propMap.ContainsKey(property.Name))
                                propMap[property.Name] = new List<string>();
                        }
                        else
                        {
                            // Put the properties later
                            if (property.DependsOn != null)
                            {
                                List<string> props;
                                if (!propMap.TryGetValue(property.DependsOn.Name, out props))
                                {
                                    props = new List<string>();
                                    propMap[property.DependsOn.Name] = props;
                                }
                                props.Add(property.Name);
                            }
                            else
                            {
                                // A field with no dependency gets a null list, meaning it has no
                                // indented children. This overwrites any list already stored under
                                // the same name.
                                propMap[property.Name] = null;
                            }
                        }
                    }

                    // Subclasses can add or change entries after the schema fields are grouped and
                    // before the list is flattened.
                    AppendStandardValues(context, schema, propMap);

                    foreach (var item in propMap)
                    {
                        values.Add(item.Key);
                        if (item.Value != null)
                        {
                            foreach (var prop in item.Value)
                            {
                                values.Add("...." + prop);
                            }
                        }
                    }
                }
            }
            return new StandardValuesCollection(values);
        }

        /// <summary>
        /// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>
        /// true if <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"/> should be called to find a common set of values the object supports; otherwise, false.
        /// </returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns whether the collection of standard values returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"/> is an exclusive list of possible values, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>
        /// true if the <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"/> returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"/> is an exhaustive list of possible values; false if other values are possible.
        /// </returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Not exclusive, so a field name that is not in the list can still be typed.
            return false;
        }

        protected virtual DesignerDataSourceView GetDataSourceView(IDesigner designer)
        {
            if(designer is DataBoundControlDesigner)
            {
                return ((DataBoundControlDesigner)designer).DesignerView;
            }
            if(designer is BaseDataListDesigner)
            {
                return ((BaseDataListDesigner)designer).DesignerView;
            }
            if(designer is RepeaterDesigner)
            {
                return ((RepeaterDesigner)designer).DesignerView;
            }
            return null;
        }

        protected virtual void AppendStandardValues(ITypeDescriptorContext context, IEntityDataSourceViewSchema schema, Dictionary<string, List<string>> propMap)
        {
			// Empty  
        }

        /// <summary>
        /// The context instance may be the component itself or a designer action list wrapping it.
        /// Returns null when there is no site, host, view or entity schema.
        /// </summary>
        private IEntityDataSourceViewSchema GetSchema(ITypeDescriptorContext context)
        {
            IEntityDataSourceViewSchema schema = null;

            if (context != null)
            {
                IComponent baseComponent = context.Instance as IComponent;
                if(baseComponent == null)
                {
                    DesignerActionList actionList = context.Instance as DesignerActionList;
                    if(actionList != null)
                    {
                        baseComponent = actionList.Component;
                    }
                }
                if (baseComponent != null)
                {
                    ISite site = baseComponent.Site;
                    if (site != null)
                    {
                        IDesignerHost designerHost = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                        if (designerHost != null)
                        {
                            IDesigner designer = designerHost.GetDesigner(baseComponent);
                            DesignerDataSourceView designerView = GetDataSourceView(designer);
                            if (designerView != null)
                            {
                                // Reading the schema can throw while the data source is
                                // misconfigured. The error is sent to the debug service, if
                                // present, and the method returns null so the list falls back to
                                // the base values.
                                try
                                {
                                    schema = designerView.Schema as IEntityDataSourceViewSchema;
                                }
                                catch (Exception ex)
                                {
                                    IComponentDesignerDebugService service = designerHost.GetService<IComponentDesignerDebugService>();
                                    if (service != null)
                                    {
                                        // The format string has no placeholder, so the exception
                                        // message is not included in the reported text.
                                        service.Fail(string.Format("ExDataFieldConverterAccessDataSourceViewSchema", ex.Message));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return schema;
        }
    }
}
