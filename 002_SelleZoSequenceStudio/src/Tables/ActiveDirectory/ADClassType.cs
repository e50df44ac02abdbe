/*
 * Distinguishes directory entries as users (0) or organizations (1).
 */
namespace SelleZo.Sequence.Studio.Tables.ActiveDirectory
{
    public enum ADClassType { User = 0, Organization = 1 }
}
