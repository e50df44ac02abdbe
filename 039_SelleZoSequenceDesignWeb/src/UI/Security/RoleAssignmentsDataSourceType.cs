/*
 * Kinds of source for role assignments: groups, users, or expressions for each.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public enum RoleAssignmentsDataSourceType
    {
        Group,
        User,
        GroupExpression,
        UserExpression
    }
}
