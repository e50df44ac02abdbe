/*
 * Configuration element that exposes the local service provider's assertionConsumerServiceUrl
 * attribute through ILocalServiceProviderOptions.
 */
namespace SelleZo.Sequence.IdentityModel.Configuration
{
    using System.Configuration;

    internal sealed class LocalServiceProviderConfigurationElement : LocalProviderConfigurationElement, ILocalServiceProviderOptions
    {
        private static readonly ConfigurationProperty propAssertionConsumerServiceUrl = new ConfigurationProperty("assertionConsumerServiceUrl", typeof(string), string.Empty, ConfigurationPropertyOptions.None);

        private LocalServiceProviderConfigurationElement()
        {
            Properties.Add(propAssertionConsumerServiceUrl);
        }

        /// <summary>
        /// Defaults to empty; when the value is empty or whitespace, SamlBinding builds the ACS
        /// path from the module path plus /Acs instead.
        /// </summary>
        [ConfigurationProperty("assertionConsumerServiceUrl")]
        public string AssertionConsumerServiceUrl
        {
            get { return (string)this[propAssertionConsumerServiceUrl]; }
            set { this[propAssertionConsumerServiceUrl] = value; }
        }
    }
}
