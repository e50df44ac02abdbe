using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    /// <summary>
    /// Change state of a role assignment. Serializable so it can be persisted.
    /// </summary>
    [Serializable]
    public enum RoleAssignmentDataState
    {
        /// <summary>
        /// Detached is the default value, 0.
        /// </summary>
        Detached,
        Unchanged,
        Added,
        Deleted,
        Modified,
        /// <summary>
        /// No state: the assignment belongs to no collection (the sharing activity's role page names
        /// Detached so).
        /// </summary>
        None = Detached
    }
}
