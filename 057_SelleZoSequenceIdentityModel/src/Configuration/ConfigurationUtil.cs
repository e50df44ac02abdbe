/*
 * Fetches the configuration section at the fixed path "sequence.engine/identity/saml" through
 * ConfigurationManager and casts it to ISamlOptions; a missing section yields null.
 */
using System;
using System.Configuration;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    internal static class ConfigurationUtil
    {
        private static String configurationPath = "sequence.engine/identity/saml";

        internal static ISamlOptions GetConfiguration()
        {
            return (ISamlOptions)ConfigurationManager.GetSection(configurationPath);
        }
    }
}
