/*
 * Maps the SAML configuration section of the application config onto the ISamlOptions interface.
 * Each attribute is declared as a static ConfigurationProperty and registered in the constructor,
 * and the accessors read and write through those objects. The explicit interface members turn raw
 * strings into typed values: the factory type name becomes a new instance on every access, and the
 * return URL becomes a Uri or null.
 */
using System;
using System.Configuration;

using SelleZo.Sequence.IdentityModel.Commands;


namespace SelleZo.Sequence.IdentityModel.Configuration
{
    internal sealed class SamlConfigurationSection : ConfigurationSection, ISamlOptions
    {
        /// <summary>
        /// Defaults to /AuthServices and is marked required.
        /// </summary>
        private static readonly ConfigurationProperty propModulePath = new ConfigurationProperty("modulePath", typeof(string), "/AuthServices", ConfigurationPropertyOptions.IsRequired);
        /// <summary>
        /// An empty default makes ISamlOptions.ReturnUrl null, so AcsCommand falls back to the
        /// return URL supplied by the binding.
        /// </summary>
        private static readonly ConfigurationProperty propReturnUrl = new ConfigurationProperty("returnUrl", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
        /// <summary>
        /// The default is an assembly-qualified type name, resolved at runtime by Type.GetType.
        /// </summary>
        private static readonly ConfigurationProperty propSamlCommandFactoryType = new ConfigurationProperty("samlCommandFactoryType", typeof(string), "SelleZo.Sequence.IdentityModel.Commands.CommandFactory, SelleZo.Sequence.IdentityModel.Saml2, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", ConfigurationPropertyOptions.IsRequired);
        /// <summary>
        /// The section is enabled unless the attribute is set to false.
        /// </summary>
        private static readonly ConfigurationProperty propEnabled = new ConfigurationProperty("enabled", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propServiceProvider = new ConfigurationProperty("serviceProvider", typeof(LocalServiceProviderConfigurationElement), null, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propPartnerIdentityProviders = new ConfigurationProperty("partnerIdentityProviders", typeof(PartnerIdentityProvidersConfigurationElementCollection), null, ConfigurationPropertyOptions.None);

        /// <summary>
        /// Each property must be in Properties, or the indexer lookups by these static objects
        /// fail.
        /// </summary>
        private SamlConfigurationSection()
        {
            Properties.Add(propModulePath);
            Properties.Add(propReturnUrl);
            Properties.Add(propSamlCommandFactoryType);
            Properties.Add(propServiceProvider);
            Properties.Add(propPartnerIdentityProviders);
            Properties.Add(propEnabled);
        }

        [ConfigurationProperty("modulePath")]
        public string ModulePath
        {
            get
            {
                return (string)this[propModulePath];
            }
            set
            {
                this[propModulePath] = value;
            }
        }

        [ConfigurationProperty("returnUrl")]
        public string ReturnUrl
        {
            get
            {
                return (string)this[propReturnUrl];
            }
            set
            {
                this[propReturnUrl] = value;
            }
        }

        [ConfigurationProperty("enabled")]
        public bool Enabled
        {
            get
            {
                return (bool)this[propEnabled];
            }
            set
            {
                this[propEnabled] = value;
            }
        }

        [ConfigurationProperty("samlCommandFactoryType")]
        public string SamlCommandFactoryType
        {
            get
            {
                return (string)this[propSamlCommandFactoryType];
            }
            set
            {
                this[propSamlCommandFactoryType] = value;
            }
        }

        [ConfigurationProperty("serviceProvider")]
        internal LocalServiceProviderConfigurationElement ServiceProvider
        {
            get
            {
                return (LocalServiceProviderConfigurationElement)this[propServiceProvider];
            }
        }

        [ConfigurationProperty("partnerIdentityProviders")]
        internal PartnerIdentityProvidersConfigurationElementCollection PartnerIdentityProviders
        {
            get
            {
                return (PartnerIdentityProvidersConfigurationElementCollection)this[propPartnerIdentityProviders];
            }
        }

        #region ISamlOptions Members

        string ISamlOptions.ModulePath
        {
            get { return ModulePath; }
        }

        ICommandFactory ISamlOptions.CommandFactory
        {
            // Creates a new factory on every access. If the type name does not resolve,
            // Type.GetType returns null and Activator.CreateInstance throws ArgumentNullException.
            get { return (ICommandFactory)Activator.CreateInstance(Type.GetType(SamlCommandFactoryType)); }
        }

        ILocalServiceProviderOptions ISamlOptions.ServiceProvider
        {
            get { return ServiceProvider; }
        }

        IPartnerIdentityProviders ISamlOptions.PartnerIdentityProviders
        {
            get { return PartnerIdentityProviders; }
        }

        Uri ISamlOptions.ReturnUrl
        {
            get
            {
                // Null or empty returns null. Any other value must be an absolute URI, or the Uri
                // constructor throws UriFormatException.
                if (string.IsNullOrEmpty(ReturnUrl))
                {
                    return null;
                }
                else
                {
                    return new Uri(ReturnUrl);
                }
            }
        }

        #endregion
    }
}
