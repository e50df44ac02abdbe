/*
 * Gives an IDataReader over a forward-only sequence of records. The subclass produces each record
 * through TryRead, Read stores it as the current record, and all typed getters forward to that
 * record. The field list given at construction fixes FieldCount and the schema table. Ordinals,
 * names, closing and state come from the subclass. Only one result set exists, so NextResult is
 * always false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Reads the records of a file one at a time: the format's reader makes each record, and the
    /// values of the current record are read through this reader.
    /// </summary>
    public abstract class FileDataReader : IDataReader
    {
        private readonly IList<FieldDefinition> fields;
        private IDataRecord current;
        private bool disposed;

        protected FileDataReader(IEnumerable<FieldDefinition> fields)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            // Copied once; FieldCount and GetSchemaTable read this list, not the current record.
            this.fields = fields.ToList();
        }

        public abstract int Depth { get; }

        public abstract bool IsClosed { get; }

        public abstract int RecordsAffected { get; }

        public int FieldCount
        {
            get { return fields.Count; }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            // Name lookup goes through the subclass's GetOrdinal, so the ordinal it returns must
            // be one that the current record accepts.
            get { return GetValue(GetOrdinal(name)); }
        }

        public abstract void Close();

        public abstract int GetOrdinal(string name);

        public abstract string GetName(int i);

        /// <summary>
        /// Makes the next record; false at the end of the file.
        /// </summary>
        protected abstract bool TryRead(out IDataRecord nextRecord);

        protected virtual void DisposeManaged()
        {
        }

        public bool Read()
        {
            // IsClosed is checked first, so after Close or Dispose, Read throws instead of calling
            // TryRead.
            if (IsClosed)
            {
                throw new InvalidOperationException("The reader is closed.");
            }
            IDataRecord record;
            var read = TryRead(out record);
            // At the end of the data the current record is cleared. Later getter calls then fail
            // with "no current record" rather than returning the last row.
            current = read ? record : null;
            return read;
        }

        public bool NextResult()
        {
            return false;
        }

        public DataTable GetSchemaTable()
        {
            var table = new DataTable("SchemaTable");
            table.Columns.Add("ColumnName", typeof(string));
            table.Columns.Add("ColumnOrdinal", typeof(int));
            foreach (var field in fields)
            {
                // Each row holds a field's name and the ordinal the subclass maps it to; an
                // unknown name fails in GetOrdinal.
                table.Rows.Add(field.Name, GetOrdinal(field.Name));
            }
            return table;
        }

        private IDataRecord Current
        {
            get
            {
                // There is no current record before the first successful Read, nor after Read has
                // returned false.
                if (current == null)
                {
                    throw new InvalidOperationException("There is no current record.");
                }
                return current;
            }
        }

        public bool GetBoolean(int i) { return Current.GetBoolean(i); }
        public byte GetByte(int i) { return Current.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return Current.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return Current.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return Current.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public IDataReader GetData(int i) { return Current.GetData(i); }
        public string GetDataTypeName(int i) { return Current.GetDataTypeName(i); }
        public DateTime GetDateTime(int i) { return Current.GetDateTime(i); }
        public decimal GetDecimal(int i) { return Current.GetDecimal(i); }
        public double GetDouble(int i) { return Current.GetDouble(i); }
        public Type GetFieldType(int i) { return Current.GetFieldType(i); }
        public float GetFloat(int i) { return Current.GetFloat(i); }
        public Guid GetGuid(int i) { return Current.GetGuid(i); }
        public short GetInt16(int i) { return Current.GetInt16(i); }
        public int GetInt32(int i) { return Current.GetInt32(i); }
        public long GetInt64(int i) { return Current.GetInt64(i); }
        public string GetString(int i) { return Current.GetString(i); }
        public object GetValue(int i) { return Current.GetValue(i); }
        public int GetValues(object[] values) { return Current.GetValues(values); }
        public bool IsDBNull(int i) { return Current.IsDBNull(i); }

        public void Dispose()
        {
            // The flag makes Dispose run its work only once: Close, then the subclass's managed
            // cleanup. Later calls do nothing.
            if (!disposed)
            {
                disposed = true;
                Close();
                DisposeManaged();
            }
        }
    }
}
