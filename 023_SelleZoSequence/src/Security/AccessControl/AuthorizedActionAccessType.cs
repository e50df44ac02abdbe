namespace SelleZo.Sequence.Security.AccessControl
{
    public enum AuthorizedActionAccessType
    {
        NotSpecified = 0,
        Permit = 1,
        Deny = 2,
        // The designer's names for the same values.
        Undefined = NotSpecified,
        Allow = Permit,
        Allowed = Permit,
        Denied = Deny,
        // The studio's access control role page (002).
        NotDefined = NotSpecified,
    }
}
