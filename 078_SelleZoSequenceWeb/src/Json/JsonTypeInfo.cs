/*
 * Schema entry for a tabular types table: the kind, the member names in the order their values
 * appear in rows, and Index, the entry's row tag.
 */
namespace SelleZo.Sequence.Web.Json
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a metadata about an object.
    /// </summary>
    public sealed class JsonTypeInfo
    {
        private List<string> members;

        public Type Type { get; set; }

        public JsonTypeKind TypeKind { get; set; }

        public IList<string> Members
        {
            get
            {
                // Created on first access, so Members is never null.
                if (members == null)
                {
                    members = new List<string>();
                }
                return members;
            }
        }

        internal int Index { get; set; }
    }
}
