/*
 * Choices for deployment: overwrite or incremental.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    internal enum UTCMBOptions
    {
        Overwrite,
        Incremental
    }
}
