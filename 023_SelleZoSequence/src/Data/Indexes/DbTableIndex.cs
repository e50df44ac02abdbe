/*
 * Mutable description of one table index: its flags, name, key columns, included columns, filter
 * and compression. Columns and IncludeColumns start as empty lists, so callers can add to them
 * without null checks. CompressionType is implemented explicitly for the interface, and an
 * internal property reads and writes that same value.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Data.Indexes
{
    public class DbTableIndex : IDbTableIndex, IDbTableIndexCompression
    {
        public bool IsClustered { get; set; }
        public bool IsUnique { get; set; }
        public string Name { get; set; }
        public List<IDbIndexColumn> Columns { get; set; } = new List<IDbIndexColumn>();
        public List<string> IncludeColumns { get; set; } = new List<string>();
        public bool IsPrimaryKey { get; set; }
        public string FilterDefinition { get; set; }
        CompressionType IDbTableIndexCompression.CompressionType { get; set; }
        internal CompressionType CompressionType
        {
            get { return ((IDbTableIndexCompression)this).CompressionType; }
            set { ((IDbTableIndexCompression)this).CompressionType = value; }
        }
    }
}
