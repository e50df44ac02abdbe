/*
 * Helpers that read the user's logout identifier claim and pick identity provider options by name,
 * falling back to a default.
 */
namespace SelleZo.Sequence.IdentityModel.Extensions
{
    using System.Web;
    using System.Security.Claims;
    using SelleZo.Sequence.IdentityModel.Configuration;

    internal static class IdentityProviderExtensions
    {
        internal static string GetIdentityProviderId(this HttpContextBase context)
        {
            if (context.User != null)
            {
                // The cast needs User to be a ClaimsPrincipal; it returns the first matching
                // claim's value, or null if there is none.
                return ((ClaimsPrincipal)context.User).FindFirst("http://sellezo.com/LogoutNameIdentifier")?.Value;
            }

            return null;
        }

        internal static IPartnerIdentityProviderOptions GetIdentityProviderOptions(this IPartnerIdentityProviders providers, string name)
        {
            IPartnerIdentityProviderOptions result = null;
            if (!string.IsNullOrEmpty(name))
            {
                result = providers[name];
            }

            // An empty name, or a lookup that returns null, falls back to the configured Default.
            return result ?? providers.Default;
        }
    }
}
