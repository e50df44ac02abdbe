/*
 * States a role assignment record can be in, with Detached as 0.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    [Serializable]
    public enum RoleAssignmentDataState
    {
        Detached,
        Unchanged,
        Added,
        Deleted,
        Modified
    }
}
