/*
 * Creates an XsrfProtectionPageAdapter only when XSRF protection is enabled in configuration,
 * which is read once per application domain. Otherwise it returns null, which GetPageDefault
 * drops.
 */
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Configuration;

namespace SelleZo.Sequence.Web.UI.Security
{
    public sealed class XsrfProtectionPageAdapterFactory : ISequencePageAdapterFactory
    {
        private static readonly bool enabled = WebConfigurationSection.Current.Security.XsrfProtection.Enabled;

        SequencePageAdapter ISequencePageAdapterFactory.CreateAdapter(SequencePageBase page)
        {
            Guard.ArgumentNotNull("page", page);
            if (enabled)
                return new XsrfProtectionPageAdapter(page);
            return null;
        }
    }
}
