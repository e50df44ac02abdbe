/*
 * Maps a configuration element that has one required xsrfProtection child, exposed read-only
 * through XsrfProtection.
 */
using System.Configuration;

namespace SelleZo.Sequence.Web.Configuration
{
    public class SecurityConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// IsRequired makes a configuration without the xsrfProtection child fail validation when
        /// it is loaded.
        /// </summary>
        private static readonly ConfigurationProperty propXsrfProtection = new ConfigurationProperty(
                "xsrfProtection",
                typeof(XsrfProtectionConfigurationElement),
                default(XsrfProtectionConfigurationElement),
                ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// The static constructor fills this collection once per type. The Properties override
        /// hands it to the configuration system as the element's property list.
        /// </summary>
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        static SecurityConfigurationElement()
        {
            properties.Add(propXsrfProtection);
        }

        [ConfigurationProperty("xsrfProtection")]
        public XsrfProtectionConfigurationElement XsrfProtection
        {
            get { return (XsrfProtectionConfigurationElement)this[propXsrfProtection]; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
