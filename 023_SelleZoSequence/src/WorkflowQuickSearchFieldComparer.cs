using System;
using System.Collections.Generic;

namespace SelleZo.Sequence
{
    [Obsolete("Quick Search feature will be removed in future versions, avoid using WorkflowQuickSearchFieldComparer class.")]
    public class WorkflowQuickSearchFieldComparer : IEqualityComparer<WorkflowQuickSearchField>
    {
        /// <summary>
        /// Checks if the quick search fields are the same, based on the <see cref="WorkflowQuickSearchField"/>'s <see cref="WorkflowQuickSearchField.Caption"/>, <see cref="FieldValueInfo.DataFieldType"/> and <see cref="WorkflowQuickSearchField.CanSearch"/>.
        /// </summary>
        /// <param name="x">The first <see cref="WorkflowQuickSearchField"/> to check</param>
        /// <param name="y">The second <see cref="WorkflowQuickSearchField"/> to check</param>
        /// <returns>true if the <see cref="WorkflowQuickSearchField"/>'s have the same <see cref="WorkflowQuickSearchField.Caption"/>, <see cref="FieldValueInfo.DataFieldType"/> and <see cref="WorkflowQuickSearchField.CanSearch"/></returns>
        public bool Equals(WorkflowQuickSearchField x, WorkflowQuickSearchField y)
        {
            // Two nulls are equal and a null never equals a non-null. Non-null fields must have a
            // non-null Caption and FieldValueInfo.
            if ((x == null && y != null) || (x != null && y == null))
                return false;

            else if (x == null && y == null)
                return true;

            else
                return (
                    x.Caption.Equals(y.Caption, StringComparison.OrdinalIgnoreCase) &&
                    x.FieldValueInfo.DataFieldType == y.FieldValueInfo.DataFieldType &&
                    x.CanSearch == y.CanSearch
                );
        }

        /// <summary>
        /// Gets a hashcode from a <see cref="WorkflowQuickSearchField"/>.
        /// </summary>
        /// <param name="obj">The <see cref="WorkflowQuickSearchField"/> to get a hashcode from.</param>
        /// <returns>The hashcode of the <see cref="WorkflowQuickSearchField"/>.</returns>
        public int GetHashCode(WorkflowQuickSearchField obj)
        {
            // Captions are compared ignoring case and also hashed ignoring case, so fields that are
            // equal but differ only in caption case hash the same.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Caption + obj.FieldValueInfo.DataFieldType.ToString() + obj.CanSearch.ToString());
        }
    }
}
