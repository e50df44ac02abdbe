/*
 * Describes a named, typed field with an optional caption. The type travels as a short name under
 * "Type": reading gives DataType's name, and writing resolves the string back to DataType with
 * Type.GetType.
 */
using System;

using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class ViewField
    {
        public ViewField()
        {
        }

        public ViewField(string name, Type type)
        {
            Name = name;
            DataType = type;
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }

        public Type DataType
        {
            get;
            set;
        }

        private string typeName;

        [DataMember(Name = "Type")]
        private string TypeName
        {
            get
            {
                // Falls back to the stored string when DataType could not be resolved.
                return DataType != null ? DataType.Name : typeName;
            }
            set
            {
                typeName = value;
                // Type.GetType needs a namespace-qualified name, so a short name such as "Int32"
                // leaves DataType null while the raw string is kept for reading back.
                DataType = Type.GetType(value);
            }
        }

        private string caption;

        [DataMember]
        public string Caption
        {
            get
            {
                if (string.IsNullOrEmpty(caption))
                {
                    // Unlike ViewColumn.Caption, this fallback to Name is not HTML-encoded.
                    return Name;
                }
                return caption;
            }
            set
            {
                caption = value;
            }
        }
    }
}
