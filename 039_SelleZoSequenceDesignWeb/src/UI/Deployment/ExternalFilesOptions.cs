/*
 * Choices for external files during deployment: overwrite them or skip them.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    internal enum ExternalFilesOptions
    {
        Overwrite,
        Skip
    }
}
