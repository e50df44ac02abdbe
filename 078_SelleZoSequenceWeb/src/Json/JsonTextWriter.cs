namespace SelleZo.Sequence.Web.Json
{
    using SelleZo.Sequence.Web.Security;
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Represents a writer that provides a fast, non-cached, forward-only way of generating Json format output.
    /// </summary>
    public class JsonTextWriter : TextWriter
    {
        /// <summary>
        /// One counter per open object or array scope, holding how many members or elements have
        /// been written so far; nonzero means the next one needs a leading comma.
        /// </summary>
        private int[] scopeIndexStack;
        private int indentLevel;
        private bool indent;
        private string indentChars;
        private string newLineChars;
        private string quoteChar;
        private JsonTextWriterMode mode;
        private TextWriter writer;
        private readonly JsonTextWriterOptions options;
        /// <summary>
        /// -1 means no scope is open; BeginScope moves it to 0 for the outermost object or array.
        /// </summary>
        private int scopeIndex = -1;
        /// <summary>
        /// Ticks of the Unix epoch in UTC, subtracted so dates come out as milliseconds since 1970.
        /// </summary>
        private static readonly long DatetimeMinTimeTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonTextWriter"/> class using the specified <see cref="TextWriter"/> .
        /// </summary>
        /// <param name="writer">The TextWriter to write to.</param>
        public JsonTextWriter(TextWriter writer)
            : this(writer, new JsonTextWriterOptions())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonTextWriter"/> class using the specified <see cref="TextWriter"/> .
        /// </summary>
        /// <param name="writer">The TextWriter to write to.</param>
        /// <param name="options">The options for output.</param>
        public JsonTextWriter(TextWriter writer, JsonTextWriterOptions options) : base(CultureInfo.InvariantCulture)
        {
            this.writer = writer;
            this.options = options;
            this.indent = options.Indent;
            this.indentChars = options.IndentChars;
            this.newLineChars = options.NewLineChars;
            this.quoteChar = options.QuoteChar;
            this.mode = options.Mode;
        }

        #region Properties

        /// <summary>
        /// Gets the <see cref="Encoding"/> in which the output is written.
        /// </summary>
        public override System.Text.Encoding Encoding
        {
            get
            {
                return this.writer.Encoding;
            }
        }

        /// <summary>
        /// Gets the <see cref="TextWriter"/> used by this instance.
        /// </summary>
        protected TextWriter Writer
        {
            get
            {
                return this.writer;
            }
        }

        /// <summary>
        /// Gets or sets the options for output.
        /// </summary>
        protected JsonTextWriterOptions Options
        {
            get
            {
                return this.options;
            }
        }
        #endregion

        /// <summary>
        /// Writes a value to the underlying <see cref="T:System.IO.TextWriter"/>. 
        /// </summary>
        /// <param name="value">A value to write. </param>
        public override void Write(object value)
        {
            this.Write(value, null);
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.String"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.String"/> value to write.</param>
        public override void Write(string value)
        {
            // DBNull is written as null too, so database values with no data become JSON null
            // rather than a string.
            if (value == null || DBNull.Value.Equals(value))
            {
                writer.Write("null");
                return;
            }
            // The quote comes from the options, so JavaScript mode can use single quotes; the text
            // between is encoded by AntiXss, not by hand.
            this.writer.Write(quoteChar);
            //处理敏感字符
            this.writer.Write(AntiXss.JavaScriptEncode(value, false));
            this.writer.Write(quoteChar);
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Boolean"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Boolean"/> value to write.</param>
        public override void Write(bool value)
        {
            this.writer.Write(value ? "true" : "false");
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Char"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Char"/> value to write.</param>
        public override void Write(char value)
        {
            // A zero char is written as null instead of a one-character string.
            if (value == '\0')
            {
                this.writer.Write("null");
            }
            else
            {
                this.Write(value.ToString());
            }
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Decimal"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Decimal"/> value to write.</param>
        public override void Write(decimal value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Double"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Double"/> value to write.</param>
        public override void Write(double value)
        {
            // The "r" round-trip format keeps enough digits for the value to parse back to the
            // same double.
            this.writer.Write(value.ToString("r", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Single"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Single"/> value to write.</param>
        public override void Write(float value)
        {
            this.writer.Write(value.ToString("r", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Int32"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Int32"/> value to write.</param>
        public override void Write(int value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Int64"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Int64"/> value to write.</param>
        public override void Write(long value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.UInt32"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.UInt32"/> value to write.</param>
        [CLSCompliant(false)]
        public override void Write(uint value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.UInt64"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.UInt64"/> value to write.</param>
        [CLSCompliant(false)]
        public override void Write(ulong value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Byte"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Byte"/> value to write.</param>
        public virtual void Write(byte value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Int16"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Int16"/> value to write.</param>
        public virtual void Write(short value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.SByte"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.SByte"/> value to write.</param>
        [CLSCompliant(false)]
        public virtual void Write(sbyte value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.UInt16"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.UInt16"/> value to write.</param>
        [CLSCompliant(false)]
        public virtual void Write(ushort value)
        {
            this.writer.Write(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.DateTime"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.DateTime"/> value to write.</param>
        public virtual void Write(DateTime value)
        {
            if (this.mode == JsonTextWriterMode.Json)
            {
                // Json mode writes the "\/Date(ms)\/" string form; the escaped slash keeps it a
                // plain string to JSON parsers.
                this.writer.Write("\"\\/Date(");
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds; for example
                // 1970-01-02 UTC writes 86400000. Local times are first converted to UTC.
                this.writer.Write((value.ToUniversalTime().Ticks - DatetimeMinTimeTicks) / 10000);
                this.writer.Write(")\\/\"");
            }
            else
            {
                this.writer.Write("new Date(");
                this.writer.Write((value.ToUniversalTime().Ticks - DatetimeMinTimeTicks) / 10000);
                this.writer.Write(")");
            }
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Guid"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Guid"/> value to write.</param>
        public virtual void Write(Guid value)
        {
            this.writer.Write("\"");
            // "N" gives 32 hex digits with no hyphens or braces.
            this.writer.Write(value.ToString("N", CultureInfo.InvariantCulture));
            this.writer.Write("\"");
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Uri"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Uri"/> value to write.</param>
        public virtual void Write(Uri value)
        {
            this.writer.Write("\"");
            this.writer.Write(value.GetComponents(UriComponents.SerializationInfoString, UriFormat.UriEscaped));
            this.writer.Write("\"");
        }

        /// <summary>
        /// Writes the text representation of a <see cref="System.Enum"/> value to the underlying text stream. 
        /// </summary>
        /// <param name="value">The <see cref="System.Enum"/> value to write.</param>
        public virtual void Write(Enum value)
        {
            // "D" writes the enum's underlying number, not its name.
            this.writer.Write(value.ToString("D"));
        }

        /// <summary>
        /// Write a <see cref="Char"/> without any quotation marks or escaping to the output stream.
        /// </summary>
        public virtual void WriteRaw(char value)
        {
            this.writer.Write(value);
        }

        /// <summary>
        /// Write a <see cref="String"/> without any quotation marks or escaping to the output stream.
        /// </summary>
        public virtual void WriteRaw(string value)
        {
            this.writer.Write(value);
        }

        /// <summary>
        /// Writes an object start character to the output stream.
        /// </summary>
        public virtual void WriteStartObject()
        {
            // Every start must be matched by its end call, or the scope stack and indent level go
            // out of step.
            this.writer.Write('{');

            if (this.indent)
            {
                this.indentLevel++;
            }
            this.BeginScope();
        }

        /// <summary>
        /// Writes an object end character to the output stream.
        /// </summary>
        public virtual void WriteEndObject()
        {
            if (this.indent)
            {
                this.indentLevel--;
                // The level is lowered before the indent so the closing brace lines up with the
                // line that opened it.
                this.WriteIndent();
            }
            this.writer.Write('}');

            this.EndScope();
        }

        /// <summary>
        /// Writes an object property.
        /// </summary>
        public virtual void WriteProperty(string name, object value)
        {
            this.WriteProperty(name, value, null);
        }

        /// <summary>
        /// Writes an array start character to the output stream.
        /// </summary>
        public virtual void WriteStartArray()
        {
            this.writer.Write('[');

            if (this.indent)
            {
                this.indentLevel++;
            }
            this.BeginScope();
        }

        /// <summary>
        /// Writes an array end character to the output stream.
        /// </summary>
        public virtual void WriteEndArray()
        {
            if (this.indent)
            {
                this.indentLevel--;
                this.WriteIndent();
            }
            this.writer.Write(']');

            this.EndScope();
        }

        /// <summary>
        /// Writes an array element to the output stream.
        /// </summary>
        public virtual void WriteArrayElement(object value)
        {
            this.WriteArrayElement(value, null);
        }

        /// <summary>
        /// Writes the text-based representation of the given value to the stream.
        /// </summary>
        internal virtual void Write(object value, JsonTextWriterState state)
        {
            // Central dispatch: primitives first, then surrogate, then containers, then reflection
            // over public members.
            if (value == null || DBNull.Value.Equals(value))
            {
                this.writer.Write("null");
                return;
            }
            if ((value is bool)) { this.Write((bool)value); return; }
            if (value is string) { this.Write((string)value); return; }
            // A char reached through object is written as its numeric code, unlike the typed
            // Write(char) overload which writes a quoted string.
            if (value is char) { this.Write((ushort)(char)value); return; }
            if (value is decimal) { this.Write((decimal)value); return; }
            if (value is double) { this.Write((double)value); return; }
            if (value is float) { this.Write((float)value); return; }
            if (value is byte) { this.Write((byte)value); return; }
            if (value is short) { this.Write((short)value); return; }
            if (value is int) { this.Write((int)value); return; }
            if (value is long) { this.Write((long)value); return; }
            if (value is sbyte) { this.Write((sbyte)value); return; }
            if (value is ushort) { this.Write((ushort)value); return; }
            if (value is uint) { this.Write((uint)value); return; }
            if (value is ulong) { this.Write((ulong)value); return; }
            if (value is DateTime) { this.Write((DateTime)value); return; }
            if (value is Guid) { this.Write((Guid)value); return; }
            if (value is Uri) { this.Write((Uri)value); return; }

            Type type = value.GetType();

            if (type.IsEnum) { this.Write((Enum)value); return; }

            // Any other IConvertible is written as a quoted invariant string; enums, though
            // IConvertible, were written as numbers just above.
            if (value is IConvertible) { this.Write(((IConvertible)value).ToString(CultureInfo.InvariantCulture)); return; }

            if (state == null)
            {
                state = new JsonTextWriterState();
            }
            // If the surrogate returns a different object, that object is written instead, with a
            // fresh state, so cycle tracking does not carry over.
            if (Options.TextWriterSurrogate != null)
            {
                object surrogatedValue = Options.TextWriterSurrogate.GetObjectToWrite(value);
                if (surrogatedValue != value)
                {
                    this.Write(surrogatedValue);
                    return;
                }
            }
            Hashtable objectsInUse = state.ObjectsInUse;
            try
            {
                // Objects on the current path are tracked by reference; seeing one again means a
                // cycle, which would otherwise recurse without end.
                if (objectsInUse.ContainsKey(value))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "CircularReference {0}", type.FullName));
                }
                objectsInUse.Add(value, null);
                // Order matters: a dictionary is also IEnumerable, and a DataTable must not reach
                // the generic object path.
                if (value is ICustomJsonTextWriter) { this.WriteSerializable((ICustomJsonTextWriter)value, state); return; }
                if (value is IDictionary) { this.WriteDictionary((IDictionary)value, state); return; }
                if (value is IEnumerable) { this.WriteArray((IEnumerable)value, state); return; }
                if (value is System.Data.DataTable) { this.WriteDataTable((System.Data.DataTable)value, state); return; }
                if (value is System.Data.DataRow) { this.WriteDataRow((System.Data.DataRow)value, state); return; }

                this.WriteObject(value, state);
            }
            finally
            {
                // Removed on the way out, so the same object may appear more than once in sibling
                // positions without being taken as a cycle.
                if (objectsInUse != null) objectsInUse.Remove(value);
            }
        }

        internal virtual void WriteSerializable(ICustomJsonTextWriter value, JsonTextWriterState state)
        {
            this.WriteStartObject();
            value.Write(this);
            this.WriteEndObject();
        }

        internal virtual void WriteDictionary(IDictionary value, JsonTextWriterState state)
        {
            this.WriteStartObject();
            foreach (DictionaryEntry kv in value)
            {
                // Keys that are not strings become null and are written as a null name.
                this.WriteProperty(kv.Key as string, kv.Value, state);
            }
            this.WriteEndObject();
        }

        internal virtual void WriteDataTable(System.Data.DataTable value, JsonTextWriterState state)
        {
            // A table is written as an array of its rows, each row an object keyed by column name.
            this.Write(value.Rows);
        }

        internal virtual void WriteDataRow(System.Data.DataRow value, JsonTextWriterState state)
        {
            this.WriteStartObject();

            foreach (System.Data.DataColumn col in value.Table.Columns)
            {
                var name = col.ColumnName;
                this.WriteProperty(name, value[name], state);
            }

            this.WriteEndObject();
        }

        internal virtual void WriteArray(IEnumerable value, JsonTextWriterState state)
        {
            this.WriteStartArray();
            foreach (var item in value)
            {
                this.WriteArrayElement(item, state);
            }
            this.WriteEndArray();
        }

        internal virtual void WriteArrayElement(object value, JsonTextWriterState state)
        {
            // The comma is decided before the indent, so it ends the previous line.
            this.BeginArrayElement();
            if (this.indent)
            {
                this.WriteIndent();
            }
            this.Write(value, state);
            this.EndArrayElement();
        }

        internal virtual void WriteObject(object value, JsonTextWriterState state)
        {
            Type type = value.GetType();

            WriteStartObject();

            // Public instance fields come first, then public readable properties; members marked
            // ScriptIgnore are skipped.
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var field in fields)
            {
                if (ShouldIgnoreMember(field)) continue;
                this.WriteProperty(field.Name, field.GetValue(value), state);
            }

            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            foreach (var property in properties)
            {
                if (ShouldIgnoreMember(property)) continue;
                MethodInfo getter = property.GetGetMethod();
                // Indexers take parameters and write-only properties have no getter, so both are
                // left out.
                if (getter == null || getter.GetParameters().Length != 0) continue;
                this.WriteProperty(property.Name, getter.Invoke(value, null), state);
            }

            this.WriteEndObject();
        }

        internal virtual void WriteProperty(string name, object value, JsonTextWriterState state)
        {
            this.BeginProperty();
            if (this.indent)
            {
                WriteIndent();
            }
            this.Write(name);
            this.writer.Write(":");
            if (this.indent)
            {
                this.writer.Write(' ');
            }
            this.Write(value, state);
            this.EndProperty();
        }

        internal virtual void BeginProperty()
        {
            const char Comma = ',';
            // Throws if no scope is open, because scopeIndex is -1; properties and elements must
            // be written inside a start/end pair.
            if (this.scopeIndexStack[this.scopeIndex] != 0)
            {
                this.writer.Write(Comma);
            }
        }

        internal virtual void EndProperty()
        {
            this.scopeIndexStack[this.scopeIndex]++;
        }

        internal virtual void BeginArrayElement()
        {
            const char Comma = ',';
            if (this.scopeIndexStack[this.scopeIndex] != 0)
            {
                this.writer.Write(Comma);
            }
        }

        internal virtual void EndArrayElement()
        {
            this.scopeIndexStack[this.scopeIndex]++;
        }

        internal static bool ShouldIgnoreMember(MemberInfo memberInfo)
        {
            return memberInfo.IsDefined(typeof(System.Web.Script.Serialization.ScriptIgnoreAttribute), true);
        }

        protected virtual void BeginScope()
        {
            this.scopeIndex++;

            // The stack starts at 16 levels and doubles when nesting goes deeper.
            const int InitialStackCount = 16;
            if (this.scopeIndexStack == null)
            {
                this.scopeIndexStack = new int[InitialStackCount];
            }
            else if (this.scopeIndex == this.scopeIndexStack.Length)
            {
                int[] destinationArray = new int[this.scopeIndexStack.Length * 2];
                Array.Copy(this.scopeIndexStack, destinationArray, this.scopeIndexStack.Length);
                this.scopeIndexStack = destinationArray;
            }

            this.scopeIndexStack[this.scopeIndex] = 0;
        }

        protected virtual void EndScope()
        {
            this.scopeIndex--;
            // Going below -1 means more end calls than start calls.
            if (-1 > scopeIndex)
            {
                throw new InvalidOperationException("ScopeOutOfRange");
            }
        }

        protected virtual void WriteIndent()
        {
            this.writer.Write(newLineChars);
            if (this.indentLevel > 0)
            {
                for (int i = 0; i < this.indentLevel; i++)
                {
                    this.writer.Write(indentChars);
                }
            }
        }
    }
}
