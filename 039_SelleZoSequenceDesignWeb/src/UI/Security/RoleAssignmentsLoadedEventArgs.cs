/*
 * Hands event handlers the number of role assignments that were loaded; the count is set in the
 * constructor and can be replaced through the property.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RoleAssignmentsLoadedEventArgs : EventArgs
    {
        private int numberOfAssignments;

        public RoleAssignmentsLoadedEventArgs(int numberOfAssignments)
        {
            this.numberOfAssignments = numberOfAssignments;
        }

        public int NumberOfAssignments
        {
            get { return this.numberOfAssignments; }
            set { this.numberOfAssignments = value; }
        }
    }
}
