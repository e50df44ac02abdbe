/*
 * Stores the attributes of one partner identity provider entry read from configuration: a single
 * sign-on URL and binding, a provider name, and twelve Boolean flags covering request signing,
 * forced authentication, signature and encryption requirements, disabled checks and overriding a
 * pending request. Each attribute is a static ConfigurationProperty that the constructor adds to
 * the element's Properties collection. Each public property reads or writes its value through the
 * element's indexer, so the XML attribute name, the field definition and the name on the
 * property's attribute must stay identical. Whatever the base class
 * PartnerProviderConfigurationElement registers comes first, because its constructor runs before
 * this one.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.IdentityModel.Configuration
{
    internal sealed class PartnerIdentityProviderConfigurationElement : PartnerProviderConfigurationElement, IPartnerIdentityProviderOptions
    {
        /// <summary>
        /// Every attribute in this class is optional (ConfigurationPropertyOptions.None), so an
        /// omitted attribute reads back as the default given in the third argument; for this URL
        /// that default is an empty string, not null.
        /// </summary>
        private static readonly ConfigurationProperty propSingleSignOnServiceUrl = new ConfigurationProperty("singleSignOnServiceUrl", typeof(String), String.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// When the attribute is left out, the binding reads as the SAML 2.0 HTTP-POST binding URN
        /// given here rather than as an empty string.
        /// </summary>
        private static readonly ConfigurationProperty propSingleSignOnServiceBinding = new ConfigurationProperty("singleSignOnServiceBinding", typeof(String), "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST", ConfigurationPropertyOptions.None);
        /// <summary>
        /// Flags declared with type bool have their XML text converted to a Boolean; this one reads
        /// as false when omitted.
        /// </summary>
        private static readonly ConfigurationProperty propSignAuthnRequest = new ConfigurationProperty("signAuthnRequest", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propForceAuthn = new ConfigurationProperty("forceAuthn", typeof(bool), false, ConfigurationPropertyOptions.None);
        /// <summary>
        /// This is the only flag with a default of true, so it stays on unless the configuration
        /// explicitly sets it to false.
        /// </summary>
        private static readonly ConfigurationProperty propWantAssertionOrResponseSigned = new ConfigurationProperty("wantAssertionOrResponseSigned", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propWantSAMLResponseSigned = new ConfigurationProperty("wantSAMLResponseSigned", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propWantAssertionSigned = new ConfigurationProperty("wantAssertionSigned", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propWantAssertionEncrypted = new ConfigurationProperty("wantAssertionEncrypted", typeof(bool), false, ConfigurationPropertyOptions.None);
        /// <summary>
        /// All five disable flags default to false, so each stays off unless its attribute is
        /// explicitly set to true.
        /// </summary>
        private static readonly ConfigurationProperty propDisableAssertionReplayCheck = new ConfigurationProperty("disableAssertionReplayCheck", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propDisableRecipientCheck = new ConfigurationProperty("disableRecipientCheck", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propDisableTimePeriodCheck = new ConfigurationProperty("disableTimePeriodCheck", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propDisableAudienceRestrictionCheck = new ConfigurationProperty("disableAudienceRestrictionCheck", typeof(bool), false, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propDisableAuthnContextCheck = new ConfigurationProperty("disableAuthnContextCheck", typeof(bool), false, ConfigurationPropertyOptions.None);
        /// <summary>
        /// Reads as false when omitted, like every flag except wantAssertionOrResponseSigned.
        /// </summary>
        private static readonly ConfigurationProperty propOverridePendingAuthnRequest = new ConfigurationProperty("overridePendingAuthnRequest", typeof(bool), false, ConfigurationPropertyOptions.None);
        /// <summary>
        /// An omitted provider name reads as an empty string.
        /// </summary>
        private static readonly ConfigurationProperty propProviderName = new ConfigurationProperty("providerName", typeof(String), String.Empty, ConfigurationPropertyOptions.None);

        /// <summary>
        /// Registers all fifteen attributes. Adding a setting takes three matching pieces: a static
        /// field, an Add call here and a typed property. The constructor is internal, and the
        /// collection creates each element through CreateNewElement.
        /// </summary>
        internal PartnerIdentityProviderConfigurationElement()
        {
            Properties.Add(propSingleSignOnServiceUrl);
            Properties.Add(propSingleSignOnServiceBinding);
            Properties.Add(propSignAuthnRequest);
            Properties.Add(propForceAuthn);
            Properties.Add(propWantAssertionOrResponseSigned);
            Properties.Add(propWantSAMLResponseSigned);
            Properties.Add(propWantAssertionSigned);
            Properties.Add(propWantAssertionEncrypted);
            Properties.Add(propDisableAssertionReplayCheck);
            Properties.Add(propDisableRecipientCheck);
            Properties.Add(propDisableTimePeriodCheck);
            Properties.Add(propDisableAudienceRestrictionCheck);
            Properties.Add(propDisableAuthnContextCheck);
            Properties.Add(propOverridePendingAuthnRequest);
            Properties.Add(propProviderName);
        }

        /// <summary>
        /// Returns the URL text exactly as configured; nothing here checks that it is a well-formed
        /// absolute URL.
        /// </summary>
        [ConfigurationProperty("singleSignOnServiceUrl")]
        public string SingleSignOnServiceUrl
        {
            get
            {
                return (string)this[propSingleSignOnServiceUrl];
            }
            // Setters succeed only while the element is not read-only, such as an element built in
            // code. An element taken from a section loaded through ConfigurationManager is
            // read-only, and assigning to it raises ConfigurationErrorsException.
            set
            {
                this[propSingleSignOnServiceUrl] = value;
            }
        }

        /// <summary>
        /// Returns the configured binding string or the HTTP-POST default; the value is not
        /// compared against any list of bindings.
        /// </summary>
        [ConfigurationProperty("singleSignOnServiceBinding")]
        public string SingleSignOnServiceBinding
        {
            get
            {
                return (string)this[propSingleSignOnServiceBinding];
            }
            set
            {
                this[propSingleSignOnServiceBinding] = value;
            }
        }

        /// <summary>
        /// The direct cast from object to bool is sound because the property is declared with type
        /// bool and a bool default, so the stored value is always a boxed Boolean.
        /// </summary>
        [ConfigurationProperty("signAuthnRequest")]
        public bool SignAuthnRequest
        {
            get
            {
                return (bool)this[propSignAuthnRequest];
            }
            set
            {
                this[propSignAuthnRequest] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("forceAuthn")]
        public bool ForceAuthn
        {
            get
            {
                return (bool)this[propForceAuthn];
            }
            set
            {
                this[propForceAuthn] = value;
            }
        }

        /// <summary>
        /// True unless the attribute is set to false, unlike the flags around it.
        /// </summary>
        [ConfigurationProperty("wantAssertionOrResponseSigned")]
        public bool WantAssertionOrResponseSigned
        {
            get
            {
                return (bool)this[propWantAssertionOrResponseSigned];
            }
            set
            {
                this[propWantAssertionOrResponseSigned] = value;
            }
        }

        /// <summary>
        /// False by default and independent of WantAssertionOrResponseSigned; the two values are
        /// stored separately.
        /// </summary>
        [ConfigurationProperty("wantSAMLResponseSigned")]
        public bool WantSAMLResponseSigned
        {
            get
            {
                return (bool)this[propWantSAMLResponseSigned];
            }
            set
            {
                this[propWantSAMLResponseSigned] = value;
            }
        }

        /// <summary>
        /// False by default; stored separately from the other signing flags.
        /// </summary>
        [ConfigurationProperty("wantAssertionSigned")]
        public bool WantAssertionSigned
        {
            get
            {
                return (bool)this[propWantAssertionSigned];
            }
            set
            {
                this[propWantAssertionSigned] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("wantAssertionEncrypted")]
        public bool WantAssertionEncrypted
        {
            get
            {
                return (bool)this[propWantAssertionEncrypted];
            }
            set
            {
                this[propWantAssertionEncrypted] = value;
            }
        }

        /// <summary>
        /// False unless configured; returned as stored, with no dependency on the other flags.
        /// </summary>
        [ConfigurationProperty("disableAssertionReplayCheck")]
        public bool DisableAssertionReplayCheck
        {
            get
            {
                return (bool)this[propDisableAssertionReplayCheck];
            }
            set
            {
                this[propDisableAssertionReplayCheck] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("disableRecipientCheck")]
        public bool DisableRecipientCheck
        {
            get
            {
                return (bool)this[propDisableRecipientCheck];
            }
            set
            {
                this[propDisableRecipientCheck] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("disableTimePeriodCheck")]
        public bool DisableTimePeriodCheck
        {
            get
            {
                return (bool)this[propDisableTimePeriodCheck];
            }
            set
            {
                this[propDisableTimePeriodCheck] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("disableAudienceRestrictionCheck")]
        public bool DisableAudienceRestrictionCheck
        {
            get
            {
                return (bool)this[propDisableAudienceRestrictionCheck];
            }
            set
            {
                this[propDisableAudienceRestrictionCheck] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("disableAuthnContextCheck")]
        public bool DisableAuthnContextCheck
        {
            get
            {
                return (bool)this[propDisableAuthnContextCheck];
            }
            set
            {
                this[propDisableAuthnContextCheck] = value;
            }
        }

        /// <summary>
        /// False unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("overridePendingAuthnRequest")]
        public bool OverridePendingAuthnRequest
        {
            get
            {
                return (bool)this[propOverridePendingAuthnRequest];
            }
            set
            {
                this[propOverridePendingAuthnRequest] = value;
            }
        }

        /// <summary>
        /// Returns the configured text; an omitted attribute and an explicitly empty one both read
        /// as an empty string.
        /// </summary>
        [ConfigurationProperty("providerName")]
        public string ProviderName
        {
            get
            {
                return (string)this[propProviderName];
            }
            set
            {
                this[propProviderName] = value;
            }
        }
    }
}
