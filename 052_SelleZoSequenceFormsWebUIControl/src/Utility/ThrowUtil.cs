using System.Web;

namespace SelleZo.Sequence.Forms.Web.Utility
{
    /// <summary>
    /// This part's own copy of the throw helpers it calls. Callers use each method as a statement,
    /// so the method throws.
    /// </summary>
    internal static class ThrowUtil
    {
        internal static void AttachmentInfoContentStreamNotSeekable()
        {
            throw new HttpException(Rs.ExAttachmentInfoContentStreamNotSeekable);
        }
    }
}
