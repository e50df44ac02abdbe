namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    /// <summary>
    /// The "type" of a recipient in the JSON the recipient controls and their scripts exchange; a
    /// recipient picker's list types are written with the same numbers.
    /// </summary>
    internal enum RecipientType
    {
        User = 0,
        Department = 1,
        OrganizationRole = 2,
        MessageInstance = 3
    }
}
