/*
 * Describes a table index as settable properties: key columns, included column names, clustered,
 * unique and primary-key flags, a name and a filter definition.
 */
#region Using Directives
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
#endregion

namespace SelleZo.Sequence.Data.Indexes
{
    #region IDbTableIndex Interface
    public interface IDbTableIndex
    {
        List<IDbIndexColumn> Columns { get; set; }
        List<string> IncludeColumns { get; set; }

        bool IsClustered { get; set; }
        bool IsUnique { get; set; }
        bool IsPrimaryKey { get; set; }

        string Name { get; set; }
        string FilterDefinition { get; set; }
    }
    #endregion

    #region CompressionType Enumeration
    /// <summary>
    /// Pins each compression kind to a fixed integer from 0 to 4, so stored or compared numbers
    /// stay stable if members are reordered.
    /// </summary>
    enum CompressionType : int
    {
        None = 0,
        Row = 1,
        Page = 2,
        ColumnStore = 3,
        ColumnStoreArchive = 4
    }
    #endregion

    #region IDbTableIndexCompression Interface
    interface IDbTableIndexCompression
    {
        CompressionType CompressionType { get; set; }
    }
    #endregion
}
