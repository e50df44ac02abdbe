/*
 * Wraps an OracleDataReader as an IDataReader whose typed getters return the .NET types callers
 * get from the other providers. GetGuid and the numeric and boolean getters read the raw value
 * with GetValue and convert it. Every other member passes straight to the wrapped reader, so row
 * position, result sets and closing all stay with it.
 */
using System;
using System.Data;
using System.Data.OracleClient;

namespace SelleZo.Sequence.Data.Oracle
{
    /// <summary>
    /// Reads an Oracle result with the types the other providers return: Oracle keeps a Guid as
    /// RAW(16) and numbers (booleans among them) as NUMBER, which the typed getters convert.
    /// </summary>
    internal sealed class OracleDataReaderWrapper : IDataReader
    {
        /// <summary>
        /// The wrapped reader. Close and Dispose act on it, so disposing the wrapper also releases
        /// the reader.
        /// </summary>
        private readonly OracleDataReader reader;

        internal OracleDataReaderWrapper(OracleDataReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// A RAW column arrives as a byte array and is rebuilt with the Guid byte-array
        /// constructor, which throws unless there are exactly 16 bytes. Any other value is cast, so
        /// a DBNull or a non-Guid value throws InvalidCastException.
        /// </summary>
        public Guid GetGuid(int i)
        {
            object value = reader.GetValue(i);
            byte[] bytes = value as byte[];
            return bytes != null ? new Guid(bytes) : (Guid)value;
        }

        /// <summary>
        /// Each getter converts whatever the column holds. A NUMBER of 0 reads as false and any
        /// other number as true. A fractional number given to an integer getter is rounded to the
        /// nearest even integer by Convert, not truncated, so 2.5 gives 2 and 3.5 gives 4. A DBNull
        /// value throws, so callers check IsDBNull first.
        /// </summary>
        public bool GetBoolean(int i) { return Convert.ToBoolean(reader.GetValue(i)); }
        public byte GetByte(int i) { return Convert.ToByte(reader.GetValue(i)); }
        public short GetInt16(int i) { return Convert.ToInt16(reader.GetValue(i)); }
        public int GetInt32(int i) { return Convert.ToInt32(reader.GetValue(i)); }
        public long GetInt64(int i) { return Convert.ToInt64(reader.GetValue(i)); }
        public float GetFloat(int i) { return Convert.ToSingle(reader.GetValue(i)); }
        public double GetDouble(int i) { return Convert.ToDouble(reader.GetValue(i)); }
        public decimal GetDecimal(int i) { return Convert.ToDecimal(reader.GetValue(i)); }

        public int Depth { get { return reader.Depth; } }
        public bool IsClosed { get { return reader.IsClosed; } }
        public int RecordsAffected { get { return reader.RecordsAffected; } }
        public int FieldCount { get { return reader.FieldCount; } }
        public object this[int i] { get { return reader[i]; } }
        public object this[string name] { get { return reader[name]; } }

        public void Close() { reader.Close(); }
        public void Dispose() { reader.Dispose(); }
        public DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
        public bool NextResult() { return reader.NextResult(); }
        public bool Read() { return reader.Read(); }
        public string GetName(int i) { return reader.GetName(i); }
        public string GetDataTypeName(int i) { return reader.GetDataTypeName(i); }
        public Type GetFieldType(int i) { return reader.GetFieldType(i); }
        public object GetValue(int i) { return reader.GetValue(i); }
        public int GetValues(object[] values) { return reader.GetValues(values); }
        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return reader.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return reader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public string GetString(int i) { return reader.GetString(i); }
        public DateTime GetDateTime(int i) { return reader.GetDateTime(i); }
        public IDataReader GetData(int i) { return reader.GetData(i); }
        public bool IsDBNull(int i) { return reader.IsDBNull(i); }
    }
}
