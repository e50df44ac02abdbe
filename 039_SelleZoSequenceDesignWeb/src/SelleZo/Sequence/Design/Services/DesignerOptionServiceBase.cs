/*
 * Stores one page of designer options and exposes it through the standard designer option service
 * under a single page name. The options object is created lazily by a derived class, and its
 * change events are relayed to this service's own PropertyChanged and, when allowed, to
 * DesignerOptionProvider.UpdateDesigner. Values are set and read by name, with conversion to each
 * property's type. The service saves and restores itself as XML: WriteXml records its own type,
 * the page name and the options object with its type, and DeserializeService reads that same
 * layout back into a new instance.
 */
using System.Xml.Schema;
using SelleZo.Sequence.Design.Services.Providers;

namespace SelleZo.Sequence.Design.Services
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.ComponentModel;
    using System.Text;

    [Serializable]
    [XmlRoot("DesignerOptionService")]
    public abstract class DesignerOptionServiceBase : DesignerOptionService, IXmlSerializable, INotifyPropertyChanged
    {
        #region Declaration
        private string pageName;
        private DesignerOptions designerOptions;
        #endregion

        #region Implementation
        /// <summary>
        /// Derived classes build the options object here; it is called on first access to
        /// DesignerOptions, which the constructor triggers.
        /// </summary>
        protected abstract DesignerOptions CreateDesignerOption();
        #endregion

        #region Properties
        public string PageName
        {
            get { return pageName; }
        }

        /// <summary>
        /// Relies on PopulateOptionCollection having added a child collection named after PageName;
        /// yields null if no such child exists.
        /// </summary>
        public PropertyDescriptorCollection DesignerProperties
        {
            get
            {
                var optionCollection = this.Options[PageName];
                return optionCollection == null ? null : optionCollection.Properties;
            }
        }

        /// <summary>
        /// Creates and subscribes the options object on first access; if CreateDesignerOption
        /// returns null, it stays null and creation is retried on the next access.
        /// </summary>
        public DesignerOptions DesignerOptions
        {
            get
            {
                if (this.designerOptions == null)
                {
                    this.SetDesignerOption();
                }

                return this.designerOptions;
            }
        }
        #endregion

        #region Constructor
        public DesignerOptionServiceBase(string pageName)
        {
            Guard.ArgumentNotNullOrEmpty("pageName", pageName);

            this.pageName = pageName;
            // Reading the property calls SetDesignerOption, which already subscribes the handler,
            // so the removal and re-adding below leave exactly one subscription rather than two.
            var options = this.DesignerOptions;
            if (options != null)
            {
                options.PropertyChanged -= OnDesignerOptionsPropertyChanged;
                options.PropertyChanged += OnDesignerOptionsPropertyChanged;
            }
        }

        private DesignerOptionServiceBase()
        { }
       
        /// <summary>
        /// Fire when the limited properties have been changed.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>Update or not on designer</returns>
        protected virtual Boolean OnSaveDesignerOptionsProperty(string propertyName)
        {
            return true;
        }
        #endregion
                      
        #region DesignerOptionService derived method
        /// <summary>
        /// Only the root collection gets content: one child named PageName whose properties are
        /// read from the DesignerOptions object, so the option tree is one level deep.
        /// </summary>
        protected override void PopulateOptionCollection(DesignerOptionCollection options)
        {
            if (options.Parent == null && this.DesignerOptions != null)
            {
                this.CreateOptionCollection(options, this.PageName, this.DesignerOptions);
            }
        }
        #endregion

        protected virtual void OnDesignerOptionsPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The hook decides only whether the designer is updated; the change is relayed to this
            // object's listeners either way.
            if (this.OnSaveDesignerOptionsProperty(e.PropertyName))
            {
                DesignerOptionProvider.UpdateDesigner(this);
            }

            OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Xml Serialization methods
        /// <summary>
        /// Reverses GetDesignerOptionData, expecting the element layout written by WriteXml.
        /// </summary>
        internal static DesignerOptionServiceBase LoadDesignerOption(string data)
        {
            XmlReader reader = XmlReader.Create(new StringReader(data));
            return DeserializeService(reader);
        }

        /// <summary>
        /// The concrete type must be creatable without arguments.
        /// </summary>
        internal static DesignerOptionServiceBase CreateDesignerOptionService(Type type)
        {
            return (DesignerOptionServiceBase)Activator.CreateInstance(type);
        }

        internal String GetDesignerOptionData()
        {
            // Serializing as the base type still goes through WriteXml, under the root name set by
            // XmlRoot.
            XmlSerializer ser = new XmlSerializer(typeof(DesignerOptionServiceBase));
            StringBuilder data = new StringBuilder();
            using (XmlWriter xw = XmlWriter.Create(data))
            {
                ser.Serialize(xw, this);
            }
            return data.ToString();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Failures are logged, never thrown, so a bad name, a null value or a failed conversion
        /// leaves the option unchanged without telling the caller.
        /// </summary>
        public void SetOptionValue(String valueName, Object value)
        {
            IDesignerOptionService service = this;
            if (service != null)
            {
                try
                {
                    Guard.ArgumentNotNullOrEmpty("valueOptionName", valueName);
                    Guard.ArgumentNotNull("valueOption", value);
                    Guard.ArgumentNotNull("property", this.DesignerProperties[valueName]);
                    Object newValue = null;
                    Type propertyType = this.DesignerProperties[valueName].PropertyType;
                    // The TypeConverter is the fallback; for example, with an int property and the
                    // string "5", Int32Converter yields 5.
                    if (TypeUtil.TryConvertValue(value, propertyType, out newValue)) { }
                    else
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
                        if (converter.CanConvertFrom(value.GetType()))
                        {
                            newValue = converter.ConvertFrom(value);
                        }
                    }
                    // Throws into the catch below when neither conversion produced a value.
                    Guard.ArgumentNotNull("value", newValue);
                    service.SetOptionValue(PageName, valueName, newValue);
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.EventLog.LogError("DesignerOptionServiceBase/SetOptionValue", ex);
                }
            }
        }

        /// <summary>
        /// The cast unboxes exactly, so a stored int read as long throws InvalidCastException; a
        /// missing or null value gives default(T).
        /// </summary>
        public T GetOptionValue<T>(String valueName)
        {
            Object value = this.GetOptionValue(valueName);
            return value == null ? default(T) : (T)value;
        }

        public Object GetOptionValue(String valueName)
        {
            IDesignerOptionService service = this;
            if (service != null)
            {
                return service.GetOptionValue(PageName, valueName);
            }
            return null;
        }
        #endregion

        #region Private Method
        private static DesignerOptionServiceBase DeserializeService(XmlReader reader)
        {
            DesignerOptionServiceBase service = null;
            try
            {
                if (reader.MoveToContent() == XmlNodeType.Element)
                {
                    // The root element's type attribute names the concrete service class, which
                    // must load by name or Type.GetType throws.
                    service = CreateDesignerOptionService(Type.GetType(reader.GetAttribute("type"), true));
                    reader.ReadStartElement();
                    var pageName = reader.ReadElementString();
                    // Assigned to the field directly because PageName has no setter.
                    service.pageName = pageName;
                    reader.MoveToContent();
                    // The Options element is optional; without a type attribute no options object
                    // is restored and DesignerOptions will later be created by
                    // CreateDesignerOption.
                    var optionType = reader.GetAttribute("type");
                    if (!String.IsNullOrEmpty(optionType))
                    {
                        Type type = Type.GetType(optionType, true);
                        reader.ReadStartElement();
                        XmlSerializer ser = new XmlSerializer(type);
                        var controlOption = ser.Deserialize(reader) as DesignerOptions;
                        reader.ReadEndElement();
                        service.SetDesignerOption(controlOption);
                    }
                    reader.ReadEndElement();
                }
            }
            finally
            {
                if (reader.Read())
                {
                    reader.Close();
                }
            }
            return service;
        }

        private void SetDesignerOption()
        {
            var option = this.CreateDesignerOption();
            this.SetDesignerOption(option);
        }

        /// <summary>
        /// A null option is ignored, keeping any existing object and subscription.
        /// </summary>
        private void SetDesignerOption(DesignerOptions option)
        {
            if (option != null)
            {
                this.designerOptions = option;
                this.designerOptions.PropertyChanged += OnDesignerOptionsPropertyChanged;
            }
        }
        #endregion

        /// <summary>
        /// Pushes the current settings to the designer regardless of OnSaveDesignerOptionsProperty.
        /// </summary>
        public void Save()
        {
            DesignerOptionProvider.UpdateDesigner(this);
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            DeserializeService(reader);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // The assembly-qualified name lets DeserializeService recreate the concrete subclass.
            writer.WriteAttributeString("type", GetType().AssemblyQualifiedName);
            writer.WriteElementString("PageName", PageName);

            if (DesignerOptions != null)
            {
                writer.WriteStartElement("Options");
                writer.WriteAttributeString("type", DesignerOptions.GetType().AssemblyQualifiedName);
                // Mapping the empty prefix to the empty namespace keeps the serializer from adding
                // xsi and xsd declarations to the nested element.
                XmlSerializerNamespaces serializableNamespace = new XmlSerializerNamespaces();
                serializableNamespace.Add(String.Empty, String.Empty);
                XmlSerializer ser = new XmlSerializer(DesignerOptions.GetType());
                ser.Serialize(writer, DesignerOptions, serializableNamespace);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
