/*
 * Creates a ClickjackingProtectionPageAdapter for every page it is given, after checking that the
 * page is not null.
 */
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI.Security
{
    public sealed class ClickjackingProtectionPageAdapterFactory : ISequencePageAdapterFactory
    {
        SequencePageAdapter ISequencePageAdapterFactory.CreateAdapter(SequencePageBase page)
        {
            Guard.ArgumentNotNull("page", page);
            return new ClickjackingProtectionPageAdapter(page);
        }
    }
}
