/*
 * Builds a composite key from ordered name/value members and turns it into an XML string and back.
 * ToXml writes each member's name, its runtime CLR type and its value. FromXml uses that stored
 * type to parse the value back to the same type, and WriteKeyMemberValue and ReadKeyMemberValue
 * keep matching per-type encodings. Equality, hashing and the == and != operators compare members
 * pairwise in order, with names ignoring case and values by object.Equals, so two keys with the
 * same members in a different order are not equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    [Serializable]
    public sealed class DataKey : IEquatable<DataKey>
    {             
        /// <summary>
        /// Member order matters, because equality, hashing, ToString and the XML all walk this
        /// array by index.
        /// </summary>
        private DataKeyMember[] keyValues;

        /// <summary>
        /// The array is kept as passed, not copied, so later changes to it change this key's
        /// equality and hash code.
        /// </summary>
        public DataKey(DataKeyMember[] keyValues)
        {
            Guard.ArgumentNotNull("keyValues", keyValues);
            this.keyValues = keyValues;
        }

        public DataKey(DataKeyMember keyValue)
        {
            Guard.ArgumentNotNull("keyValue", keyValue);
            this.keyValues = new DataKeyMember[] { keyValue };
        }

        public DataKey(string keyName, object keyValue)
        {
            Guard.ArgumentNotNull("keyName", keyName);
            Guard.ArgumentNotNull("keyValue", keyValue);
            this.keyValues = new DataKeyMember[] { new DataKeyMember(keyName, keyValue) };
        }

        /// <summary>
        /// Used by FromXml, which creates an empty key and then assigns keyValues itself.
        /// </summary>
        private DataKey()
        {
        }

        public DataKeyMember[] KeyValues
        {
            get { return keyValues; }
        }

        public IDictionary<string, object> ToDictionary()
        {
            // Names are matched ignoring case, so two members whose names differ only in case make
            // Add throw ArgumentException. The sorted dictionary also orders entries by name
            // rather than by member order.
            IDictionary<string, object> dictionary = new SortedDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            foreach (DataKeyMember member in this.KeyValues)
            {
                dictionary.Add(member.Key, member.Value);
            }
            return dictionary;
        }

        /// <summary>
        /// For a key ("Id", 5) the result is
        /// &lt;Key&gt;&lt;Member&gt;&lt;Name&gt;Id&lt;/Name&gt;&lt;Type&gt;System.Int32&lt;/Type&gt;&lt;Value&gt;5&lt;/Value&gt;&lt;/Member&gt;&lt;/Key&gt;,
        /// with no XML declaration.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, setting))
            {
                writer.WriteStartElement("Key");
                if (this.keyValues != null)
                {
                    foreach (DataKeyMember member in this.keyValues)
                    {
                        Object objValue = member.Value;
                        // The value's runtime type, not any declared type, decides both the Type
                        // element and how Value is encoded.
                        Type type = objValue.GetType();

                        writer.WriteStartElement("Member");

                        writer.WriteStartElement("Name");
                        writer.WriteString(member.Key);
                        writer.WriteEndElement();

                        writer.WriteStartElement("Type");
                        WriteKeyMemberType(writer, type);
                        writer.WriteEndElement();

                        writer.WriteStartElement("Value");
                        WriteKeyMemberValue(writer, type, objValue);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();                
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the text has no Key element; otherwise each Member element becomes one
        /// DataKeyMember, in document order.
        /// </summary>
        public static DataKey FromXml(string xml)
        {
            DataKey key = null;
            using (XmlTextReader reader = new XmlTextReader(new StringReader(xml)))
            {
                if (reader.ReadToFollowing("Key"))
                {
                    key = new DataKey();
                    List<DataKeyMember> memberList = new List<DataKeyMember>();
                    while (reader.ReadToFollowing("Member"))
                    {
                        // Steps from the Member start tag onto its first child, so the loop below
                        // runs at the children's depth.
                        reader.Read();
                        string name = null;
                        Type type = null;
                        object value = null;
                        // Runs while the reader stays at the children's depth. Each
                        // ReadElementContentAs call or Skip moves past a whole child, other nodes
                        // are stepped over one at a time, and reaching the Member end tag lowers
                        // the depth and ends the loop.
                        for (int depth = reader.Depth; depth == reader.Depth; )
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch(reader.LocalName)
                                {
                                    case "Name":
                                        name = reader.ReadElementContentAsString();
                                        break;
                                    case "Type":
                                        // Full names resolve core-library types and
                                        // assembly-qualified names resolve the rest, which matches
                                        // what WriteKeyMemberType wrote.
                                        type = Type.GetType(reader.ReadElementContentAsString());
                                        break;
                                    case "Value":
                                        // Type must come before Value inside a Member, because the
                                        // type already read here decides how the value text is
                                        // parsed.
                                        value = ReadKeyMemberValue(reader, type);
                                        break;
                                    default:
                                        reader.Skip();
                                        break;
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        memberList.Add(new DataKeyMember(name, value));
                    }
                    key.keyValues = memberList.ToArray();
                }
            }
            return key;
        }

        /// <summary>
        /// Concatenates each member's "[name, value]" with no separator, for example "[Id, 5][Kind,
        /// 2]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataKeyMember member in this.keyValues)
            {
                sb.Append(member.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Combines member names, ignoring case, and values in order, so keys that are equal have
        /// the same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // For a single member this gives (17*31 + h(name))*31 + h(value). Each step wraps on
            // overflow instead of throwing.
            int hash = 17;
            foreach (DataKeyMember member in this.keyValues)
            {
                hash = unchecked(hash * 31 + StringComparer.CurrentCultureIgnoreCase.GetHashCode(member.Key));
                hash = unchecked(hash * 31 + member.Value.GetHashCode());
            }
            return hash;
        }

        public override bool Equals(object obj)
        {
            return (this as IEquatable<DataKey>).Equals(obj as DataKey);
        }

        private static void WriteKeyMemberType(XmlWriter writer, Type type)
        {
            // Types from the core library, such as Int32 or String, are found by Type.GetType from
            // their full name alone. Any other type needs its assembly-qualified name to load
            // back.
            if (type.Assembly == typeof(int).Assembly)
            {
                writer.WriteString(type.FullName);
            }
            else
            {
                writer.WriteString(type.AssemblyQualifiedName);
            }
        }

        private static void WriteKeyMemberValue(XmlWriter writer, Type type, object value)
        {
            // Enums reach the integer cases through their underlying type code, so an enum value
            // is written as its number.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    writer.WriteValue((bool)value);
                    break;
                case TypeCode.Char:
                    // A char is written as its numeric code, so 'A' becomes 65.
                    writer.WriteValue((int)(char)value);
                    break;
                case TypeCode.SByte:
                    writer.WriteValue((int)(sbyte)value);
                    break;
                case TypeCode.Byte:
                    writer.WriteValue((int)(byte)value);
                    break;
                case TypeCode.Int16:
                    writer.WriteValue((int)(short)value);
                    break;
                case TypeCode.UInt16:
                    writer.WriteValue((int)(ushort)value);
                    break;
                case TypeCode.Int32:
                    writer.WriteValue((int)value);
                    break;
                case TypeCode.UInt32:
                    // Widened to long because a uint such as 4294967295 does not fit in an int.
                    writer.WriteValue((long)(uint)value);
                    break;
                case TypeCode.Int64:
                    writer.WriteValue((long)value);
                    break;
                case TypeCode.UInt64:                    
                    // XmlWriter has no WriteValue overload for ulong, so the value is written as
                    // XmlConvert text.
                    writer.WriteRaw(XmlConvert.ToString((ulong)value));                    
                    break;
                case TypeCode.Single:
                    writer.WriteValue((float)value);
                    break;
                case TypeCode.Double:
                    writer.WriteValue((double)value);
                    break;
                case TypeCode.Decimal:
                    writer.WriteValue((decimal)value);
                    break;
                case TypeCode.DateTime:
                    writer.WriteValue((DateTime)value);
                    break;
                case TypeCode.String:
                    writer.WriteString((string)value);
                    break;
                default:
                    // Other types are written as raw text: byte arrays as Base64, TimeSpan in
                    // XmlConvert's duration form, Guid in its default hyphenated form, and
                    // anything else through Convert.ToString.
                    if (type == typeof(byte[]))
                    {
                        writer.WriteRaw(Convert.ToBase64String((byte[])value));
                    }
                    else if (type == typeof(TimeSpan))
                    {
                        writer.WriteRaw(XmlConvert.ToString((TimeSpan)value));
                    }
                    else if (type == typeof(Guid))
                    {
                        writer.WriteRaw(((Guid)value).ToString());
                    }
                    else
                    {
                        writer.WriteRaw(Convert.ToString(value));
                    }
                    break;
            }
        }

        private static object ReadKeyMemberValue(XmlReader reader, Type type)
        {
            // An enum is read as its underlying integer type and then turned back into the enum
            // with Enum.ToObject, mirroring how it was written as a number.
            if (type != null && type.IsEnum) return Enum.ToObject(type, ReadKeyMemberValue(reader, Enum.GetUnderlyingType(type)));
            // Each case reads the form its writing counterpart produced: the small integer types
            // and char come back from an int, uint from a long, and ulong from XmlConvert text.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return reader.ReadElementContentAsBoolean();
                case TypeCode.Char:
                    return (Char)reader.ReadElementContentAsInt();                    
                case TypeCode.SByte:
                    return (SByte)reader.ReadElementContentAsInt();
                case TypeCode.Byte:
                    return (Byte)reader.ReadElementContentAsInt();
                case TypeCode.Int16:
                    return (Int16)reader.ReadElementContentAsInt();
                case TypeCode.UInt16:
                    return (UInt16)reader.ReadElementContentAsInt();
                case TypeCode.Int32:
                    return reader.ReadElementContentAsInt();
                case TypeCode.UInt32:
                    return (UInt32)reader.ReadElementContentAsLong();
                case TypeCode.Int64:
                    return reader.ReadElementContentAsLong();
                case TypeCode.UInt64:                                      
                    return XmlConvert.ToUInt64(reader.ReadElementContentAsString());
                case TypeCode.Single:
                    return reader.ReadElementContentAsFloat();
                case TypeCode.Double:
                    return reader.ReadElementContentAsDouble();
                case TypeCode.Decimal:
                    return reader.ReadElementContentAsDecimal();
                case TypeCode.DateTime:
                    return reader.ReadElementContentAsDateTime();
                case TypeCode.String:
                    return reader.ReadElementContentAsString();
                default:
                    if (type == typeof(byte[]))
                    {
                        return Convert.FromBase64String(reader.ReadElementContentAsString());
                    }
                    else if (type == typeof(TimeSpan))
                    {
                        return XmlConvert.ToTimeSpan(reader.ReadElementContentAsString());
                    }
                    else if (type == typeof(Guid))
                    {
                        return new Guid(reader.ReadElementContentAsString());
                    }
                    else
                    {
                        // Any other type is rebuilt from its text with Convert.ChangeType, so it
                        // must be convertible from a string.
                        return Convert.ChangeType(reader.ReadElementContentAsString(), type);
                    }
            }
        }

        #region IEqualtable<DataKey> Members

        /// <summary>
        /// Keys are equal only if they have the same member count and, at every index, names that
        /// match ignoring case and values equal by object.Equals. So a boxed int 1 and a boxed long
        /// 1 differ, and ("A",1),("B",2) differs from ("B",2),("A",1).
        /// </summary>
        bool IEquatable<DataKey>.Equals(DataKey other)
        {
            if (other == null) return false;
            if (keyValues.Length != other.keyValues.Length) return false;

            for (int i = 0; i < keyValues.Length; i++)
            {
                if (String.Compare(keyValues[i].Key, other.keyValues[i].Key, true) != 0)
                {
                    return false;
                }

                if (!object.Equals(keyValues[i].Value, other.keyValues[i].Value))
                {
                    return false;
                }
            }
            return true;
        }

        private static Boolean EqualsInternal(DataKey key, DataKey key2)
        {
            // The object casts stop these checks from calling the overloaded == and recursing.
            // After the reference and null checks, Equals does the member comparison.
            if ((object)key == (object)key2) return true;
            if ((object)key == null || (object)key2 == null) return false;
            return key.Equals(key2);
        }

        #endregion

        public static Boolean operator ==(DataKey key, DataKey key2)
        {
            return EqualsInternal(key, key2);
        }

        public static Boolean operator !=(DataKey key, DataKey key2)
        {
            return !EqualsInternal(key, key2);
        }
    }
}
