/*
 * Converts an array of primitive values to an XML string and back, recording each value's runtime
 * type beside it so Deserialize can rebuild the same types. Serialize writes an Arguments root
 * with one Argument per value, each holding a Type element from WriteType and a Value element from
 * WriteValue. Deserialize walks those elements in document order and hands each Value to
 * ReadValue, together with the type parsed just before it. WriteValue and ReadValue are mirror
 * switches on TypeCode, so a change to one encoding must be matched in the other.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Data.ServiceModel;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Utility
{
    internal sealed class PrimitiveArgumentXmlSerializer
    {
        public PrimitiveArgumentXmlSerializer()
        {
        }

        /// <summary>
        /// Each element of arguments must be non-null, because its runtime type is taken with
        /// GetType; a null array yields just an empty Arguments element. The XML declaration is
        /// omitted, so one int 5 becomes
        /// &lt;Arguments&gt;&lt;Argument&gt;&lt;Type&gt;System.Int32&lt;/Type&gt;&lt;Value&gt;5&lt;/Value&gt;&lt;/Argument&gt;&lt;/Arguments&gt;.
        /// </summary>
        public string Serialize(params object[] arguments)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                writer.WriteStartElement("Arguments");

                if (arguments != null)
                {
                    foreach (object arg in arguments)
                    {
                        Type type = arg.GetType();

                        writer.WriteStartElement("Argument");

                        writer.WriteStartElement("Type");
                        WriteType(writer, type);
                        writer.WriteEndElement();

                        writer.WriteStartElement("Value");
                        WriteValue(writer, type, arg);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns an empty array for a null or empty string. Every Argument found adds exactly one
        /// entry, so positions match those given to Serialize.
        /// </summary>
        public object[] Deserialize(string xml)
        {
            List<object> arguments = new List<object>();

            if (!string.IsNullOrEmpty(xml))
            {
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xml)))
                {                    
                    if (reader.ReadToFollowing("Arguments"))
                    {
                        while (reader.ReadToFollowing("Argument"))
                        {
                            // Read steps into the Argument's first child, and its depth is
                            // recorded. Each ReadElementContentAs call consumes a whole element
                            // and moves to the next sibling, so the inner loop ends when the
                            // Argument end tag, one level up, is reached.
                            reader.Read();

                            Type valueType = null;
                            object value = null;

                            int depth = reader.Depth;

                            while (depth == reader.Depth)
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    // Type must precede Value inside an Argument because ReadValue
                                    // switches on the type already parsed. An Argument without a
                                    // Value element adds null.
                                    switch (reader.LocalName)
                                    {
                                        case "Type":
                                            { valueType = Type.GetType(reader.ReadElementContentAsString()); }
                                            break;

                                        case "Value":
                                            { value = ReadValue(reader, valueType); }
                                            break;
                                    }
                                }                                
                            }
                            
                            arguments.Add(value);
                        }                        
                    }
                }
            }

            return arguments.ToArray();
        }

        /// <summary>
        /// A type from the core library that holds Int32 is written by FullName, e.g. System.Guid,
        /// which Type.GetType resolves without an assembly name. Any other type needs its
        /// assembly-qualified name to be found again.
        /// </summary>
        private void WriteType(XmlWriter writer, Type type)
        {
            if (type.Assembly == typeof(int).Assembly)
            {
                writer.WriteString(type.FullName);
            }
            else
            {
                writer.WriteString(type.AssemblyQualifiedName);
            }
        }

        /// <summary>
        /// Integers narrower than int are widened to int, and UInt32 to long so that 4294967295
        /// still fits. Char is stored as its code, so 'A' is written as 65; ReadValue casts each of
        /// these back to the original width.
        /// </summary>
        private void WriteValue(XmlWriter writer, Type type, object value)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    writer.WriteValue((bool)value);
                    break;

                case TypeCode.Char:
                    writer.WriteValue((int)((char)value));
                    break;

                case TypeCode.SByte:
                    writer.WriteValue((int)((sbyte)value));
                    break;

                case TypeCode.Byte:
                    writer.WriteValue((int)((byte)value));
                    break;

                case TypeCode.Int16:
                    writer.WriteValue((int)((short)value));
                    break;

                case TypeCode.UInt16:
                    writer.WriteValue((int)((ushort)value));
                    break;

                case TypeCode.Int32:
                    writer.WriteValue((int)value);
                    break;

                case TypeCode.UInt32:
                    writer.WriteValue((long)((uint)value));
                    break;

                case TypeCode.Int64:
                    writer.WriteValue((long)value);
                    break;

                // UInt64 can exceed long's range, so it is written as XmlConvert text, e.g.
                // 18446744073709551615, and parsed back with XmlConvert.ToUInt64.
                case TypeCode.UInt64:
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

                // Types without a specific TypeCode land here. A byte array becomes Base64,
                // TimeSpan uses XmlConvert's duration form (90 minutes as PT1H30M), Guid uses its
                // default hyphenated form, and anything else goes through Convert.ToString.
                default:
                    {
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
                    }
                    break;
            }
        }

        /// <summary>
        /// Must be called with the reader on the Value element. Each branch reads that element's
        /// content and leaves the reader past it, which the depth loop in Deserialize relies on.
        /// </summary>
        private object ReadValue(XmlReader reader, Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return reader.ReadElementContentAsBoolean();

                case TypeCode.Char:
                    return (char)reader.ReadElementContentAsInt();

                case TypeCode.SByte:
                    return (sbyte)reader.ReadElementContentAsInt();

                case TypeCode.Byte:
                    return (byte)reader.ReadElementContentAsInt();

                case TypeCode.Int16:
                    return (short)reader.ReadElementContentAsInt();

                case TypeCode.UInt16:
                    return (ushort)reader.ReadElementContentAsInt();

                case TypeCode.Int32:
                    return reader.ReadElementContentAsInt();

                case TypeCode.UInt32:
                    return (uint)reader.ReadElementContentAsLong();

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

                // Mirrors the default branch of WriteValue; as a last resort, Convert.ChangeType
                // parses the element text into the recorded type.
                default:                    
                    {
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
                            return Convert.ChangeType(reader.ReadElementContentAsString(), type);
                        }
                    }
            }
        }
    }
}
