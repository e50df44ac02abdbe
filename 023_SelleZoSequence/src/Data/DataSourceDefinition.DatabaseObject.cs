/*
 * Identifies a database object by its type, schema and name, with both names compared without
 * regard to case. The comparer adds null handling and a matching hash, so these objects can serve
 * as keys in hash-based collections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Data
{
    sealed class DatabaseObject : IEquatable<DatabaseObject>
    {
        internal DatabaseObjectType DatabaseObjectType { get; set; }
        internal string Name { get; set; }
        internal string Schema { get; set; }
        internal string Urn { get; set; }

        /// <summary>
        /// Urn plays no part here, so objects that differ only in Urn count as equal.
        /// </summary>
        public bool Equals(DatabaseObject other)
        {
            return DatabaseObjectType == other.DatabaseObjectType
                   && Schema.Equals(other.Schema, StringComparison.InvariantCultureIgnoreCase)
                   && Name.Equals(other.Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    sealed class DatabaseObjectEqualityComparer : IEqualityComparer<DatabaseObject>
    {
        public bool Equals(DatabaseObject x, DatabaseObject y)
        {
            if (x == null && y == null)
                return true;
            if ((x != null && y == null) || (x == null && y != null))
                return false;
            return x.Equals(y);
        }

        public int GetHashCode(DatabaseObject obj)
        {
            // Upper-casing matches the case-insensitive Equals, so schema "dbo" with name "Orders"
            // hashes the same as "DBO" with "ORDERS".
            return ((obj.Schema + obj.Name).ToUpperInvariant() + obj.DatabaseObjectType).GetHashCode();
        }
    }
}
