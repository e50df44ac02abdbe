/*
 * A serializable attachment record whose properties map to data-source columns through EntityType
 * and EntityProperty attributes. Each mapped setter raises PropertyChanging before it stores the
 * new value and PropertyChanged after it. The IDataRow members read and write properties by their
 * CLR name through a type descriptor cached once per type, so name-based writes run the same
 * setters and raise the same events. The ICustomTypeDescriptor members forward to that cached
 * descriptor, and Clone returns a shallow copy.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.ComponentModel;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Linq
{
    ///<summary>
    /// Attachment data model.
    ///</summary>
    [EntityType(DataSource = "Attachments", DisplayMember = "FileName")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    [Serializable()]
    public sealed class AttachmentEntity : IDataRow, ICloneable, ICustomTypeDescriptor, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once by the static constructor and shared by every instance; Field, SetField and the
        /// forwarding ICustomTypeDescriptor members all read through it.
        /// </summary>
        private static ICustomTypeDescriptor typeDescriptor;
        private Guid id;
        private string fileName;
        /// <summary>
        /// contentType, contentLength and content are skipped by serialization, so a deserialized
        /// instance has null, 0 and null in them until they are set again.
        /// </summary>
        [NonSerialized]
        private string contentType;
        [NonSerialized]
        private int contentLength;
        [NonSerialized]
        private byte[] content;
        private long? activityInstanceId;
        private long? messageInstanceId;
        private Guid defaultValueId;
        /// <summary>
        /// A value of 1 makes IsPublic true and 2 makes IsInternal true; any other value leaves
        /// both false.
        /// </summary>
        private byte accessMode;

        /// <summary>
        /// Handlers are not serialized, so a deserialized instance starts with no PropertyChanged
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        static AttachmentEntity()
        {
            // The descriptor is obtained by type, not from an instance, so it describes the
            // class's declared properties.
            typeDescriptor = TypeDescriptor.GetProvider(typeof(AttachmentEntity)).GetTypeDescriptor(typeof(AttachmentEntity));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentEntity"/> class.
        /// </summary>
        public AttachmentEntity()
        {
        }

        [EntityProperty(DataSourceName = "fldId", IsPrimaryKey = true)]
        public Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                // Changing fires before the assignment, so handlers still read the old Id; Changed
                // fires after it, so they read the new one.
                this.OnPropertyChanging("Id");
                id = value;
                this.OnPropertyChanged("Id");
            }
        }

        [EntityProperty(DataSourceName = "fldFileName", DisplayName = "File Name", Nullable = false)]
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                this.OnPropertyChanging("FileName");
                fileName = value;
                this.OnPropertyChanged("FileName");
            }
        }

        [EntityProperty(DataSourceName = "fldContentType", DisplayName = "Content Type", Nullable = false)]
        public string ContentType
        {
            get
            {
                return contentType;
            }
            set
            {
                this.OnPropertyChanging("ContentType");
                contentType = value;
                this.OnPropertyChanged("ContentType");
            }
        }

        [EntityProperty(DataSourceName = "fldContentLength", DisplayName = "Content Length")]
        public int ContentLength
        {
            get
            {
                return contentLength;
            }
            set
            {
                this.OnPropertyChanging("ContentLength");
                contentLength = value;
                this.OnPropertyChanged("ContentLength");
            }
        }

        [EntityProperty(DataSourceName = "fldContent", Nullable = false)]
        public byte[] Content
        {
            get
            {
                return content;
            }
            set
            {
                this.OnPropertyChanging("Content");
                content = value;
                this.OnPropertyChanged("Content");
            }
        }

        [EntityProperty(DataSourceName = "fldIActId", DisplayName = "Activity Instance Id")]
        public long? ActivityInstanceId
        {
            get
            {
                return activityInstanceId;
            }
            set
            {
                this.OnPropertyChanging("ActivityInstanceId");
                activityInstanceId = value;
                this.OnPropertyChanged("ActivityInstanceId");
            }
        }

        [EntityProperty(DataSourceName = "fldAIId", DisplayName = "Message Instance Id")]
        public long? MessageInstanceId
        {
            get
            {
                return messageInstanceId;
            }
            set
            {
                this.OnPropertyChanging("MessageInstanceId");
                messageInstanceId = value;
                this.OnPropertyChanged("MessageInstanceId");
            }
        }

        /// <summary>
        /// There is no EntityProperty attribute here, and the setter raises neither event, so
        /// listeners never see changes to this value.
        /// </summary>
        public Guid DefaultValueId
        {
            get
            {
                return defaultValueId;
            }
            set
            {
                defaultValueId = value;
            }
        }

        /// <summary>
        /// IsPublic and IsInternal have no setters and no events of their own; they change only
        /// through AccessMode, whose setter reports the name "AccessMode".
        /// </summary>
        public bool IsPublic
        {
            get
            {
                return accessMode == 1;
            }
        }

        public bool IsInternal
        {
            get
            {
                return accessMode == 2;
            }
        }

        [EntityProperty(DataSourceName = "fldAccessMode", DisplayName = "AccessMode")]
        public byte AccessMode
        {
            get
            {
                return accessMode;
            }
            internal set
            {
                this.OnPropertyChanging("AccessMode");
                accessMode = value;
                this.OnPropertyChanged("AccessMode");
            }
        }

        /// <summary>
        /// The field: target applies NonSerialized to the event's backing field, so
        /// PropertyChanging subscribers are not serialized either.
        /// </summary>
        [field: NonSerialized]
        private event PropertyChangingEventHandler propertyChanging;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Delegate.Combine appends the handler to the invocation list; Delegate.Remove of
                // a handler not in the list leaves it unchanged.
                this.propertyChanging = (PropertyChangingEventHandler)Delegate.Combine(this.propertyChanging, value);
            }
            remove
            {
                this.propertyChanging = (PropertyChangingEventHandler)Delegate.Remove(this.propertyChanging, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this.propertyChanged, value);
            }
            remove
            {
                this.propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this.propertyChanged, value);
            }
        }

        private void OnPropertyChanging(string property)
        {
            // With no handler attached nothing is raised and no event args are allocated.
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(property));
            }
        }

        private void OnPropertyChanged(string property)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private object Field(string property)
        {
            // Names are CLR property names such as "FileName", not column names such as
            // "fldFileName". The collection indexer returns null for an unknown name, so GetValue
            // then throws a NullReferenceException.
            return typeDescriptor.GetProperties()[property].GetValue(this);
        }

        private void SetField(string property, object value)
        {
            // The write goes through the property's setter, so the change events fire; the value
            // must fit the property type, for example a long? for "ActivityInstanceId".
            typeDescriptor.GetProperties()[property].SetValue(this, value);
        }

        T IDataRow.Field<T>(string property)
        {
            // The cast unboxes, so T must match the property type exactly: ContentLength comes
            // back as a boxed int, so Field<int> succeeds while Field<long> throws
            // InvalidCastException.
            return (T)Field(property);
        }

        object IDataRow.Field(string property)
        {
            return Field(property);
        }

        void IDataRow.SetField<T>(string property, T value)
        {
            SetField(property, value);
        }

        void IDataRow.SetField(string property, object value)
        {
            SetField(property, value);
        }

        object IDataRow.this[string property]
        {
            get
            {
                return Field(property);
            }
            set
            {
                SetField(property, value);
            }
        }

        object ICloneable.Clone()
        {
            // The copy is shallow: the Content array is shared with the original, and both event
            // delegate fields are copied, so the clone notifies the same subscribers.
            return MemberwiseClone();
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // This member and the other forwarding members return the type-level descriptor data
            // for every instance alike.
            return typeDescriptor.GetAttributes();
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return typeDescriptor.GetClassName();
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return typeDescriptor.GetComponentName();
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return typeDescriptor.GetConverter();
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return typeDescriptor.GetDefaultEvent();
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return typeDescriptor.GetDefaultProperty();
        }

        Object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return typeDescriptor.GetEditor(editorBaseType);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return typeDescriptor.GetEvents(attributes);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return typeDescriptor.GetEvents();
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return typeDescriptor.GetProperties(attributes);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return typeDescriptor.GetProperties();
        }

        Object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returning this tells callers to invoke the descriptors' getters and setters on this
            // instance.
            return this;
        }
    }
}
