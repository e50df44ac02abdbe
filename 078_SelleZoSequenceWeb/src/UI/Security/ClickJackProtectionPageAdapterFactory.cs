/*
 * Builds a ClickjackProtectionPageAdapter for a page, through the explicitly implemented factory
 * interface.
 */
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI.Security
{
    /// <summary>
    /// Creates an instance of a <seealso cref="ClickjackProtectionPageAdapter"/> .
    /// </summary>
    public class ClickjackProtectionPageAdapterFactory : ISequencePageAdapterFactory
    {
        SequencePageAdapter ISequencePageAdapterFactory.CreateAdapter(SequencePageBase page)
        {
            // Rejects a null page before the adapter's constructor subscribes to its events.
            Guard.ArgumentNotNull("page", page);

            return new ClickjackProtectionPageAdapter(page);
        }
    }
}
