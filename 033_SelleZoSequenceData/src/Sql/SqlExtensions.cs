/*
 * Adds two StringCollection helpers for the SQL data code. One copies the strings into a new array
 * in enumeration order, and the other appends one collection's strings to the end of another.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.Data.Sql
{
    internal static class SqlExtensions
    {
        internal static string[] ToArray(this StringCollection stringCollection)
        {
            // An empty collection yields an empty array.
            List<string> list = new List<string>();
            foreach (string st in stringCollection)
            {
                list.Add(st);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Appends the strings of another collection, in its order.
        /// </summary>
        internal static void AddRange(this StringCollection stringCollection, StringCollection value)
        {
            foreach (string st in value)
            {
                // Strings already present are added again, since StringCollection accepts
                // duplicates.
                stringCollection.Add(st);
            }
        }
    }
}
