/*
 * Lists the directory object classes: user or organization.
 */
namespace SelleZo.Sequence.Design.Web.UI.ActiveDirectory
{
    public enum ADClassType
    {
        User,
        Organization
    }
}
