/*
 * Chooses an IStringExpressionWriter by output format and defines the format-specific writers as
 * nested classes. Each writer extends StringExpressionWriter and appends into the base class's
 * StringBuilder through its Writer. Each one overrides AppendValue and AppendAttributeValue to
 * encode for its format: XML through an XmlWriter layered over that TextWriter, and HTML and JSON
 * through HttpUtility methods reached via the HtmlEncoder singleton. AppendRaw writes text without
 * encoding in every writer; the XML writer only routes it through its XmlWriter so that output
 * keeps its order. Read the result with ToString after appending; the XML writer flushes its
 * XmlWriter there.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Creates <see cref="IStringExpressionWriter"/> factories.
    /// </summary>
    internal sealed class StringExpressionWriterFactory
    {
        /// <summary>
        /// Creates a new <see cref="IStringExpressionWriter"/> instance with the specified format.
        /// </summary>
        /// <param name="format">The string format.</param>
        /// <returns>A new <see cref="IStringExpressionWriter"/> instance.</returns>
        public static IStringExpressionWriter CreateWriter(StringExpressionFormat format)
        {
            // Any format not listed yields the plain writer, whose AppendValue writes the
            // formatted text with no encoding.
            switch (format)
            {
                case StringExpressionFormat.Html:
                    return new HtmlStringExpressionWriter();
                case StringExpressionFormat.Xml:
                    return new XmlStringExpressionWriter();
                case StringExpressionFormat.Json:
                    return new JsonStringExpressionWriter();
                default: return new StringExpressionWriter();
            }
        }

        /// <summary>
        /// IStringExpressionWriter that automatically encodes XML from values and attribute values.
        /// </summary>
        private class XmlStringExpressionWriter : StringExpressionWriter
        {
            /// <summary>
            /// This writer is layered over the base Writer, so what it writes ends up in the shared
            /// StringBuilder. It can hold output in a buffer, which is why the methods below flush
            /// it.
            /// </summary>
            private XmlWriter xmlWriter;

            /// <summary>
            /// Initializes a new instance of the <see cref="XmlStringExpressionWriter" /> class.
            /// </summary>
            internal XmlStringExpressionWriter()
            {
                XmlWriterSettings settings = new XmlWriterSettings();

                // With character checking off, characters invalid in XML do not make the writer
                // throw. Auto conformance lets bare text be written without a root element.
                settings.CheckCharacters = false;
                settings.ConformanceLevel = ConformanceLevel.Auto;

                this.xmlWriter = XmlWriter.Create(this.Writer, settings);
            }

            /// <summary>
            /// Appends a value as a text node value.
            /// </summary>
            /// <param name="value">The value to append.</param>
            /// <remarks>Will append the value literally as a raw character stream without any encoding.</remarks>
            public override void AppendRaw(string value)
            {
                // Raw text goes through the XmlWriter rather than straight to Writer, so it lands
                // after anything the XmlWriter still holds. No escaping is applied.
                if (!string.IsNullOrEmpty(value))
                {
                    this.xmlWriter.Flush();
                    this.xmlWriter.WriteRaw(value);
                }
            }

            /// <summary>
            /// Appends a value as a text node value.
            /// </summary>
            /// <param name="value">The value to append.</param>
            /// <remarks>Will automatically XML escape the value.</remarks>
            public override void AppendValue(object value)
            {
                // Null and DBNull produce no output here. Other values are written as escaped
                // element text, for example a<b becomes a&lt;b.
                if ((value != null) && (value != System.DBNull.Value))
                {
                    this.xmlWriter.Flush();
                    this.xmlWriter.WriteValue(value);
                }
            }

            /// <summary>
            /// Appends a value as an attribute value.
            /// </summary>
            /// <param name="value">The value to append.</param>
            public override void AppendAttributeValue(object value)
            {
                if ((value != null) && (value != System.DBNull.Value))
                {
                    // Escape produces the attribute-escaped text, which is then written raw so it
                    // is not escaped a second time. Cloning the settings gives the helper writer
                    // the same options as this one, in its own copy.
                    this.AppendRaw(XmlAttributeUtility.Escape(value, this.xmlWriter.Settings.Clone()));
                }
            }

            public override string ToString()
            {
                // Without this flush, text still held by the XmlWriter would be missing from the
                // returned string.
                this.xmlWriter.Flush();
                return base.ToString();
            }

            /// <summary>
            /// Utility class to expose the content escaped as an XML attribute.
            /// </summary>
            private class XmlAttributeUtility
            {
                /// <summary>
                /// Writes a dummy element and attribute into a writer that keeps only what arrives
                /// while Enabled is true, so just the escaped value is returned. For the value
                /// a"b&lt;c, the full markup would be &lt;root attr="a&amp;quot;b&amp;lt;c" /&gt;,
                /// and only a&amp;quot;b&amp;lt;c is kept.
                /// </summary>
                internal static string Escape(object value, XmlWriterSettings settings)
                {
                    XmlAttributeWriter textWriter = new XmlAttributeWriter();

                    XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings);

                    // This markup is written while the text writer is still disabled, so it is
                    // discarded.
                    xmlWriter.WriteStartElement("root");
                    xmlWriter.WriteStartAttribute("attr");

                    // Got to flush or else it almost always throws
                    // See Microsoft Connect #338262 - XmlWriter fails in WriteValue
                    xmlWriter.Flush();

                    // Calling WriteValue(string) requires special handling
                    textWriter.Enabled = true;

                    // Only the characters produced by this call reach the enabled text writer.
                    xmlWriter.WriteValue(value);

                    // Got to flush for the same reason above - who knows why...
                    xmlWriter.Flush();

                    // Capturing stops before the closing quote and end tag are written, so they
                    // are dropped.
                    textWriter.Enabled = false;

                    xmlWriter.WriteEndAttribute();
                    xmlWriter.WriteEndElement();

                    return textWriter.ToString();
                }

                /// <summary>
                /// Special StringWriter used specifically for WriteValue(string) even though
                /// we're outputting an attribute
                /// </summary>
                private class XmlAttributeWriter : StringWriter
                {
                    /// <summary>
                    /// The writer is backed by its own StringBuilder, which ToString reads
                    /// directly.
                    /// </summary>
                    internal XmlAttributeWriter()
                        : base(new StringBuilder())
                    {
                    }

                    /// <summary>
                    /// Enabled is false by default, so output is discarded until Escape switches it
                    /// on.
                    /// </summary>
                    internal bool Enabled
                    {
                        get;
                        set;
                    }

                    /// <summary>
                    /// A single character is dropped while disabled.
                    /// </summary>
                    public override void Write(char value)
                    {
                        if (this.Enabled)
                        {
                            base.Write(value);
                        }
                    }

                    /// <summary>
                    /// Whole arrays are gated the same way.
                    /// </summary>
                    public override void Write(char[] buffer)
                    {
                        if (this.Enabled)
                        {
                            base.Write(buffer);
                        }
                    }

                    /// <summary>
                    /// Array slices are gated the same way.
                    /// </summary>
                    public override void Write(char[] buffer, int index, int count)
                    {
                        if (this.Enabled)
                        {
                            base.Write(buffer, index, count);
                        }
                    }

                    public override string ToString()
                    {
                        return this.GetStringBuilder().ToString();
                    }
                }
            }
        }

        /// <summary>
        /// IStringExpressionWriter that automatically encodes HTML from values and attribute values.
        /// </summary>
        private class HtmlStringExpressionWriter : StringExpressionWriter
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="HtmlStringExpressionWriter" /> class.
            /// </summary>
            internal HtmlStringExpressionWriter()
            {
            }

            /// <summary>
            /// Appends a value to the stream.
            /// </summary>
            /// <param name="value">The value to append.</param>
            public override void AppendValue(object value)
            {
                // Null and DBNull write nothing. Other values are formatted with the current
                // culture by FormatValue and then HTML-encoded, for example <b> becomes &lt;b&gt;.
                if ((value != null) && (value != System.DBNull.Value))
                {
                    this.AppendRaw(HtmlEncoder.Instance.HtmlEncode(FormatValue(value)));
                }
            }

            /// <summary>
            /// Appends a value as an attribute value.
            /// </summary>
            /// <param name="value">The value to append.</param>
            public override void AppendAttributeValue(object value)
            {
                // Uses the attribute variant of the encoder, meant for text inside a quoted
                // attribute value.
                if ((value != null) && (value != System.DBNull.Value))
                {
                    this.AppendRaw(HtmlEncoder.Instance.HtmlAttributeEncode(FormatValue(value)));
                }
            }
        }

        /// <summary>
        /// IStringExpressionWriter that automatically encodes values as JSON.
        /// </summary>
        private class JsonStringExpressionWriter : StringExpressionWriter
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="JsonStringExpressionWriter" /> class.
            /// </summary>
            internal JsonStringExpressionWriter()
            {
            }

            /// <summary>
            /// Appends a value to the stream.
            /// </summary>
            /// <param name="value">The value to append.</param>
            public override void AppendValue(object value)
            {
                // Dispatches on the runtime type to the private typed overloads. Each cast makes
                // overload resolution bind to the more specific private overload; without it, the
                // call would bind back to this object overload.
                if ((value == null) || (value == System.DBNull.Value))
                {
                    // The string overload turns a null string into the bare literal null, so null
                    // and DBNull both become null.
                    this.AppendValue((string)null);
                    return;
                }

                string stringValue = value as string;

                if (stringValue != null)
                {
                    this.AppendValue(stringValue);
                    return;
                }

                if (value is bool)
                {
                    this.AppendValue((bool)value);
                    return;
                }

                if (value is char)
                {
                    this.AppendValue((char)value);
                    return;
                }

                // Decimal, floating and integer types are tested one by one and written unquoted
                // in the invariant culture. So 1.5 is always written with a dot, whatever
                // separator the current culture uses.
                if (value is decimal)
                {
                    this.AppendValue((decimal)value);
                    return;
                }

                if (value is double)
                {
                    this.AppendValue((double)value);
                    return;
                }

                if (value is float)
                {
                    this.AppendValue((float)value);
                    return;
                }

                if (value is byte)
                {
                    this.AppendValue((byte)value);
                    return;
                }

                if (value is short)
                {
                    this.AppendValue((short)value);
                    return;
                }

                if (value is int)
                {
                    this.AppendValue((int)value);
                    return;
                }

                if (value is long)
                {
                    this.AppendValue((long)value);
                    return;
                }

                if (value is sbyte)
                {
                    this.AppendValue((sbyte)value);
                    return;
                }

                if (value is ushort)
                {
                    this.AppendValue((ushort)value);
                    return;
                }

                if (value is uint)
                {
                    this.AppendValue((uint)value);
                    return;
                }

                if (value is ulong)
                {
                    this.AppendValue((ulong)value);
                    return;
                }

                // Dates, offsets, GUIDs and URIs are written as quoted strings.
                if (value is DateTime)
                {
                    this.AppendValue((DateTime)value);
                    return;
                }

                if (value is DateTimeOffset)
                {
                    this.AppendValue((DateTimeOffset)value);
                    return;
                }

                if (value is Guid)
                {
                    this.AppendValue((Guid)value);
                    return;
                }

                if (value is Uri)
                {
                    this.AppendValue((Uri)value);
                    return;
                }

                // Any remaining IConvertible is written as a quoted string of its
                // invariant-culture text.
                if (value is IConvertible)
                {
                    this.AppendValue(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
                    return;
                }

                if (value.GetType().IsEnum)
                {
                    this.AppendValue((Enum)value);
                    return;
                }

                // The remaining fallbacks are IFormattable, then a TypeConverter that can produce
                // a string, then ToString. Each result becomes a quoted JSON string, using the
                // invariant culture rather than the current culture used by the base writer.
                IFormattable formattableValue = value as IFormattable;

                if (formattableValue != null)
                {
                    this.AppendValue(formattableValue.ToString(null, CultureInfo.InvariantCulture));
                    return;
                }

                TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());

                if ((converter != null) && converter.CanConvertTo(typeof(string)))
                {
                    this.AppendValue(converter.ConvertToString(null, CultureInfo.InvariantCulture, value));
                    return;
                }

                this.AppendValue(value.ToString());
            }

            /// <summary>
            /// HttpUtility.JavaScriptStringEncode escapes quotes, backslashes and control
            /// characters but adds no surrounding quotes, so this method writes them. For example,
            /// say "hi" is written as "say \"hi\"".
            /// </summary>
            private void AppendValue(string value)
            {
                if (value == null)
                {
                    Writer.Write("null");
                    return;
                }

                Writer.Write("\"");
                Writer.Write(HtmlEncoder.Instance.JavaScriptEncode(value));
                Writer.Write("\"");
            }

            private void AppendValue(bool value)
            {
                if (value)
                {
                    Writer.Write("true");
                    return;
                }

                Writer.Write("false");
            }

            private void AppendValue(char value)
            {
                // The NUL character is written as null; any other char becomes a quoted
                // one-character string.
                if (value == '\0')
                {
                    Writer.Write("null");
                    return;
                }

                AppendValue(value.ToString());
            }

            private void AppendValue(decimal value)
            {
                // Decimal keeps its scale, so 1.50m is written as 1.50.
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(double value)
            {
                // The round-trip format r writes enough digits to parse back to the same double.
                Writer.Write(value.ToString("r", CultureInfo.InvariantCulture));
            }

            private void AppendValue(float value)
            {
                // Floats use the same round-trip format.
                Writer.Write(value.ToString("r", CultureInfo.InvariantCulture));
            }

            private void AppendValue(int value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(long value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(uint value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(ulong value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(byte value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(short value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(sbyte value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(ushort value)
            {
                Writer.Write(value.ToString(CultureInfo.InvariantCulture));
            }

            private void AppendValue(DateTime value)
            {
                // The O format is the ISO 8601 round-trip pattern with fractional seconds, plus
                // zone information when the value's kind carries it. The string overload then
                // quotes and escapes the result.
                AppendValue(value.ToString("O", CultureInfo.InvariantCulture));
            }

            private void AppendValue(DateTimeOffset value)
            {
                // For an offset, the O format always includes the offset.
                AppendValue(value.ToString("O", CultureInfo.InvariantCulture));
            }

            private void AppendValue(Guid value)
            {
                Writer.Write("\"");
                // The N format gives 32 hex digits with no hyphens or braces.
                Writer.Write(value.ToString("N", CultureInfo.InvariantCulture));
                Writer.Write("\"");
            }

            private void AppendValue(Uri value)
            {
                Writer.Write("\"");
                // The URI is written in its escaped serialization form inside quotes, without
                // passing through the JavaScript encoder.
                Writer.Write(value.GetComponents(UriComponents.SerializationInfoString, UriFormat.UriEscaped));
                Writer.Write("\"");
            }

            private void AppendValue(Enum value)
            {
                Writer.Write(value.ToString("D"));
            }
        }

        /// <summary>
        /// Allows to use the System.Web.HttpUtility class without compile time dependency using fast compiled expressions.
        /// </summary>
        private class HtmlEncoder
        {
            private Func<string, string> htmlEncodeDelegate;
            private Func<string, string> htmlAttributeEncodeDelegate;
            private Func<string, string> javascriptEncodeDelegate;

            /// <summary>
            /// The instance is created when the class is first used. All writers share it, along
            /// with its compiled delegates.
            /// </summary>
            private static HtmlEncoder instance = new HtmlEncoder();

            private HtmlEncoder()
            {
                // The type is resolved by assembly-qualified name at runtime, so this assembly has
                // no compile-time reference to System.Web. The constructor therefore depends on
                // that type being loadable.
                Type httpUtilityType = Type.GetType("System.Web.HttpUtility, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

                ParameterExpression sParam = Expression.Parameter(typeof(string), "");

                // Each delegate is a compiled lambda s => HttpUtility.Method(s), bound to the
                // public static overload that takes exactly one string. Calls then avoid
                // reflection invocation.
                htmlEncodeDelegate = Expression.Lambda<Func<string, string>>(
                    Expression.Call(httpUtilityType.GetMethod("HtmlEncode", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null), sParam), sParam)
                    .Compile();

                htmlAttributeEncodeDelegate = Expression.Lambda<Func<string, string>>(
                    Expression.Call(httpUtilityType.GetMethod("HtmlAttributeEncode", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null), sParam), sParam)
                    .Compile();

                // The one-string JavaScriptStringEncode overload is chosen here, the one that does
                // not add quotes.
                javascriptEncodeDelegate = Expression.Lambda<Func<string, string>>(
                    Expression.Call(httpUtilityType.GetMethod("JavaScriptStringEncode", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null), sParam), sParam)
                    .Compile();
            }

            /// <summary>
            /// Gets an instance of the HttpUtility wrapper class. 
            /// </summary>
            internal static HtmlEncoder Instance
            {
                get
                {
                    return instance;
                }
            }

            /// <summary>
            /// Encodes the specified string for HTML.
            /// </summary>
            /// <param name="s">The string to encode</param>
            /// <returns>The HTML encoded string.</returns>
            internal string HtmlEncode(string s)
            {
                return htmlEncodeDelegate(s);
            }

            /// <summary>
            /// Encodes the specified string for HTML Attribute.
            /// </summary>
            /// <param name="s">The string to encode</param>
            /// <returns>The HTML Attribute encoded string.</returns>
            internal string HtmlAttributeEncode(string s)
            {
                return htmlAttributeEncodeDelegate(s);
            }

            /// <summary>
            /// Encodes the specified string for Javascript.
            /// </summary>
            /// <param name="s">The string to encode</param>
            /// <returns>The javascript encoded string.</returns>
            internal string JavaScriptEncode(string s)
            {
                return javascriptEncodeDelegate(s);
            }
        }
    }
}
