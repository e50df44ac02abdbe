/*
 * Whether an action is permitted, denied, or unspecified (zero).
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    public enum AuthorizedActionAccessType
    {
        NotSpecified = 0,
        Permit = 1,
        Deny = 2,
    }
}
