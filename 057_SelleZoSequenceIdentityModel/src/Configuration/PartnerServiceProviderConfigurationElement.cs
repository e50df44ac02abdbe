/*
 * Extends the partner element with settings for a partner acting as a service provider: the
 * assertion consumer endpoint and the assertion signing, encryption and lifetime options. These
 * use the same descriptor-and-indexer pattern as the base element.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    sealed class PartnerServiceProviderConfigurationElement : PartnerProviderConfigurationElement
    {
        private PartnerServiceProviderConfigurationElement()
        {
            // Runs after the base constructor has registered the shared partner settings, and adds
            // this subclass's endpoint descriptor to the same Properties collection.
            Properties.Add(propAssertionConsumerServiceUrl);
        }

        /// <summary>
        /// With an empty default, an element without this attribute reads back as empty text, not
        /// null.
        /// </summary>
        private static readonly ConfigurationProperty propAssertionConsumerServiceUrl = new ConfigurationProperty("assertionConsumerServiceUrl", typeof(string), string.Empty);
        [ConfigurationProperty("assertionConsumerServiceUrl")]
        public string AssertionConsumerServiceUrl
        {
            get { return (string)base[propAssertionConsumerServiceUrl]; }
            set { base[propAssertionConsumerServiceUrl] = value; }
        }

        private static readonly ConfigurationProperty propWantAuthnRequestSigned = new ConfigurationProperty("wantAuthnRequestSigned", typeof(bool), false);
        [ConfigurationProperty("wantAuthnRequestSigned")]
        public string WantAuthnRequestSigned
        {
            // The value is declared as a bool but exposed as text: Convert.ToString turns the
            // default false into "False" and true into "True".
            get { return Convert.ToString(base[propWantAuthnRequestSigned]); }
            set { base[propWantAuthnRequestSigned] = value; }
        }

        private static readonly ConfigurationProperty propSignSAMLResponse = new ConfigurationProperty("signSAMLResponse", typeof(bool), false);
        [ConfigurationProperty("signSAMLResponse")]
        public string SignSAMLResponse
        {
            get { return Convert.ToString(base[propSignSAMLResponse]); }
            set { base[propSignSAMLResponse] = value; }
        }

        private static readonly ConfigurationProperty propSignAssertion = new ConfigurationProperty("signAssertion", typeof(bool), false);
        [ConfigurationProperty("signAssertion")]
        public bool SignAssertion
        {
            get { return (bool)base[propSignAssertion]; }
            set { base[propSignAssertion] = value; }
        }

        private static readonly ConfigurationProperty propEncryptAssertion = new ConfigurationProperty("encryptAssertion", typeof(bool), false);
        [ConfigurationProperty("encryptAssertion")]
        public string EncryptAssertion
        {
            get { return Convert.ToString(base[propEncryptAssertion]); }
            set { base[propEncryptAssertion] = value; }
        }

        /// <summary>
        /// Assertion lifetime is parsed like the base element's TimeSpan settings and defaults to
        /// three minutes; for example, assertionLifeTime="00:10:00" gives ten minutes.
        /// </summary>
        private static readonly ConfigurationProperty propAssertionLifeTime = new ConfigurationProperty("assertionLifeTime", typeof(TimeSpan), TimeSpan.FromMinutes(3));
        [ConfigurationProperty("assertionLifeTime")]
        public TimeSpan AssertionLifeTime
        {
            get { return (TimeSpan)base[propAssertionLifeTime]; }
            set { base[propAssertionLifeTime] = value; }
        }
    }
}
