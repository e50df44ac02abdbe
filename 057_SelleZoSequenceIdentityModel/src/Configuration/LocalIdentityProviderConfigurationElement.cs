namespace SelleZo.Sequence.IdentityModel.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Configuration element that adds a singleSignOnServiceUrl attribute, empty by default, to the
    /// local provider element.
    /// </summary>
    internal sealed class LocalIdentityProviderConfigurationElement : LocalProviderConfigurationElement
    {
        private static readonly ConfigurationProperty propSingleSignOnServiceUrl = new ConfigurationProperty("singleSignOnServiceUrl", typeof(string), string.Empty, ConfigurationPropertyOptions.None);

        internal LocalIdentityProviderConfigurationElement()
        {
            // Registering the property in Properties lets the configuration system read the
            // attribute and lets the indexer below store it.
            Properties.Add(propSingleSignOnServiceUrl);
        }

        [ConfigurationProperty("singleSignOnServiceUrl")]
        public string SingleSignOnServiceUrl
        {
            get { return (string)this[propSingleSignOnServiceUrl]; }
            set { this[propSingleSignOnServiceUrl] = value; }
        }
    }
}
