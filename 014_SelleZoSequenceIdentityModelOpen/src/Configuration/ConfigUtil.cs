using System.Configuration;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration
{
    /// <summary>
    /// Utility class for OpenID Connect configurations.
    /// </summary>
    internal class ConfigUtil
    {
        /// <summary>
        /// Gets the sign-in options.
        /// </summary>
        public static IOpenIdConnectAppConfiguration GetOpenIdConnectConfiguration()
        {
            // The section path must match the section name registered in the configuration file;
            // an unregistered name yields null and the cast then returns null rather than
            // throwing.
            return (IOpenIdConnectAppConfiguration)ConfigurationManager.GetSection("sequence.engine/identity/openIdConnect");
        }
    }
}
