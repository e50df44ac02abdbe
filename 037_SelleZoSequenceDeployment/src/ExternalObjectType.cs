/*
 * Byte-backed kinds of external deployment object: database or file.
 */
namespace SelleZo.Sequence.Deployment
{
    public enum ExternalObjectType : byte
    {
        Database,
        File
    }
}
