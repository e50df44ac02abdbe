/*
 * Implements IDataRecord for records whose field values arrive as text. Subclasses supply each
 * field's raw string and its ordinal, and every typed read converts that string with the record's
 * culture through a per-field converter from the factory. The factory caches one converter per
 * field: the field's own FromConverter when it has one, otherwise the format's default. It wraps
 * parse failures in a FormatException that names the field. Conversions that give null become
 * DBNull, and byte and char reads copy the field's text in chunks.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// One record of a text file: the format gives each field's text, and values are converted to
    /// the field's type when read.
    /// </summary>
    public abstract class StringDataRecord<TField> : IDataRecord
        where TField : FieldDefinition, IFromFieldValueConvertible<string>
    {
        private readonly StringToFieldTypeKindConverterFactory<TField> converterFactory;
        private readonly CultureInfo culture;
        private readonly Encoding encoding;

        protected StringDataRecord(FieldsDictionary<TField> fields, StringToFieldTypeKindConverterFactory<TField> converterFactory, CultureInfo culture, Encoding encoding)
        {
            Fields = fields;
            this.converterFactory = converterFactory;
            this.culture = culture;
            this.encoding = encoding;
        }

        protected FieldsDictionary<TField> Fields { get; }

        public int FieldCount
        {
            get { return Fields.Count; }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public abstract int GetOrdinal(string name);

        public abstract string GetString(int i);

        public string GetName(int i)
        {
            return Fields[i].Name;
        }

        public object GetValue(int i)
        {
            // A converter result of null becomes DBNull.Value, which IsDBNull then detects.
            return converterFactory.Convert(GetString(i), Fields[i], culture) ?? DBNull.Value;
        }

        public int GetValues(object[] values)
        {
            // Example: a 2-slot array with 3 fields fills two slots and returns 2. Fields go in
            // enumeration order, each read at the ordinal GetOrdinal gives for its name.
            int count = Math.Min(values.Length, FieldCount);
            int i = 0;
            foreach (var field in Fields)
            {
                if (i == count) break;
                values[i++] = GetValue(GetOrdinal(field.Name));
            }
            return count;
        }

        public bool IsDBNull(int i)
        {
            return GetValue(i) is DBNull;
        }

        public Type GetFieldType(int i)
        {
            // Date and DateTime both map to DateTime, and Time maps to TimeSpan. String and any
            // other kind map to string.
            switch (Fields[i].FieldType)
            {
                case FieldTypeKind.Bool: return typeof(bool);
                case FieldTypeKind.Char: return typeof(char);
                case FieldTypeKind.Byte: return typeof(byte);
                case FieldTypeKind.Int16: return typeof(short);
                case FieldTypeKind.Int32: return typeof(int);
                case FieldTypeKind.Int64: return typeof(long);
                case FieldTypeKind.Single: return typeof(float);
                case FieldTypeKind.Double: return typeof(double);
                case FieldTypeKind.Decimal: return typeof(decimal);
                case FieldTypeKind.DateTime:
                case FieldTypeKind.Date: return typeof(DateTime);
                case FieldTypeKind.Time: return typeof(TimeSpan);
                case FieldTypeKind.Guid: return typeof(Guid);
                default: return typeof(string);
            }
        }

        public string GetDataTypeName(int i)
        {
            return GetFieldType(i).Name;
        }

        /// <summary>
        /// Each typed getter passes the already converted value through Convert with the record's
        /// culture. A converted value that is a string is therefore parsed again by Convert.
        /// </summary>
        public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i), culture); }
        public byte GetByte(int i) { return Convert.ToByte(GetValue(i), culture); }
        public char GetChar(int i) { return Convert.ToChar(GetValue(i), culture); }
        public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i), culture); }
        public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), culture); }
        public double GetDouble(int i) { return Convert.ToDouble(GetValue(i), culture); }
        public float GetFloat(int i) { return Convert.ToSingle(GetValue(i), culture); }
        /// <summary>
        /// A Guid value is returned as it is; anything else is turned into text and parsed.
        /// </summary>
        public Guid GetGuid(int i) { var value = GetValue(i); return value is Guid ? (Guid)value : Guid.Parse(Convert.ToString(value, culture)); }
        public short GetInt16(int i) { return Convert.ToInt16(GetValue(i), culture); }
        public int GetInt32(int i) { return Convert.ToInt32(GetValue(i), culture); }
        public long GetInt64(int i) { return Convert.ToInt64(GetValue(i), culture); }

        /// <summary>
        /// The field's text in the file's encoding.
        /// </summary>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            // A null field reads as empty text, so it yields zero bytes.
            var bytes = encoding.GetBytes(GetString(i) ?? string.Empty);
            return Copy(bytes, fieldOffset, buffer, bufferoffset, length);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            var chars = (GetString(i) ?? string.Empty).ToCharArray();
            return Copy(chars, fieldoffset, buffer, bufferoffset, length);
        }

        private static long Copy<T>(T[] source, long offset, T[] buffer, int bufferOffset, int length)
        {
            // A null buffer asks only for the total length, as the IDataRecord convention for
            // these methods expects.
            if (buffer == null)
            {
                return source.Length;
            }
            // Copies at most length items and never past the end of the source. A 5-item source
            // read at offset 3 with length 4 copies 2; an offset past the end copies 0.
            int count = (int)Math.Max(0, Math.Min(length, source.Length - offset));
            Array.Copy(source, offset, buffer, bufferOffset, count);
            return count;
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gives each field of a text file the conversion from its text: the field's own converter if it
    /// names one, else the format's default for the field's type.
    /// </summary>
    public abstract class StringToFieldTypeKindConverterFactory<TField>
        where TField : FieldDefinition, IFromFieldValueConvertible<string>
    {
        private readonly FieldsDictionary<TField> fields;
        /// <summary>
        /// Filled lazily, with one entry per field, on that field's first conversion.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<TField, Func<string, CultureInfo, object>> converters = new System.Collections.Generic.Dictionary<TField, Func<string, CultureInfo, object>>();

        protected StringToFieldTypeKindConverterFactory(FieldsDictionary<TField> fields)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            this.fields = fields;
        }

        protected abstract Func<string, CultureInfo, object> GetDefaultConverter(TField field);

        /// <summary>
        /// Converts a field's text; a text the field's type can't be read from fails with a
        /// <see cref="FormatException"/> that names the field.
        /// </summary>
        public object Convert(string value, TField field, CultureInfo culture)
        {
            Func<string, CultureInfo, object> convert;
            // The lock guards only the cache lookup and the insert; the conversion itself runs
            // outside it.
            lock (converters)
            {
                if (!converters.TryGetValue(field, out convert))
                {
                    var fromConverter = field.FromConverter;
                    // The field's FromConverter, when set, replaces the format default entirely.
                    convert = fromConverter != null ? (v, c) => fromConverter.Convert(v, c) : GetDefaultConverter(field);
                    converters[field] = convert;
                }
            }

            try
            {
                return convert(value, culture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new FormatException($"The value '{value}' of the field '{field.Name}' can't be read as {field.FieldType}.", ex);
            }
        }
    }
}
