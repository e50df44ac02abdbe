using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    /// <summary>
    /// Represents a comparer identifier.
    /// </summary>
    internal sealed class ToolboxCategoryStateEqualityComparer : System.Collections.Generic.IEqualityComparer<ToolboxCategoryState>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="ToolboxCategoryState"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="ToolboxCategoryState"/> to compare.</param>
        /// <returns>True if the specified objects are equal; Otherwise, false.</returns>
        public bool Equals(ToolboxCategoryState x, ToolboxCategoryState y)
        {
            // Two nulls count as equal and one null does not. Names are compared ignoring case,
            // and both flags must also match. A null Name on x throws.
            return (x == null && y == null) ||
                (x != null && y != null && 
                (x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase) && 
                x.Visible == y.Visible && x.Active == y.Active));
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <param name="obj">The instance.</param>
        /// <returns>The hashcode of the instance.</returns>
        public int GetHashCode(ToolboxCategoryState obj)
        {
            // The key is lower-cased to agree with the case-insensitive Equals: "Forms", True,
            // False gives "formstruefalse". A null obj throws.
            return (obj.Name + obj.Visible.ToString() + obj.Active.ToString()).ToLower().GetHashCode();
        }
    }
}
