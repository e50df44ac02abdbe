/*
 * Maps the xsrfProtection settings: the token, hidden-field and header names, a master Enabled
 * switch, separate switches for services and pages, and whether a failed check throws. Every
 * attribute is optional and has a default, so an empty element turns protection on everywhere and
 * makes failures throw. The getters for services and pages combine their own attribute with
 * Enabled, so Enabled can switch both areas off at once.
 */
using System.Configuration;

namespace SelleZo.Sequence.Web.Configuration
{
    public class XsrfProtectionConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// tokenName and hiddenFieldName share the same default, so they hold identical strings
        /// unless configured otherwise.
        /// </summary>
        private static readonly ConfigurationProperty propTokenName = new ConfigurationProperty("tokenName", typeof(string), "__SqXsrfTokenValue", ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propHiddenFieldName = new ConfigurationProperty("hiddenFieldName", typeof(string), "__SqXsrfTokenValue", ConfigurationPropertyOptions.None);
        /// <summary>
        /// This is the master switch: EnabledOnServices and EnabledOnPages both read false whenever
        /// it is false.
        /// </summary>
        private static readonly ConfigurationProperty propEnabled = new ConfigurationProperty("enabled", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propEnabledOnServices = new ConfigurationProperty("enabledOnServices", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propEnabledOnPages = new ConfigurationProperty("enabledOnPages", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propThrowOnFailure = new ConfigurationProperty("throwOnFailure", typeof(bool), true, ConfigurationPropertyOptions.None);
        private static readonly ConfigurationProperty propTokenHeaderName = new ConfigurationProperty("tokenHeaderName", typeof(string), "X-SqXsrfToken", ConfigurationPropertyOptions.None);

        /// <summary>
        /// Static fields initialize in textual order, so the prop fields above are already set when
        /// IntializeProperties runs. Declaring this field before them would make the collection
        /// initializer see null fields.
        /// </summary>
        private static ConfigurationPropertyCollection properties = IntializeProperties();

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

        [ConfigurationProperty("tokenName")]
        public string TokenName
        {
            get
            {
                return (string)this[propTokenName];
            }
            set
            {
                this[propTokenName] = value;
            }
        }

        [ConfigurationProperty("hiddenFieldName")]
        public string HiddenFieldName
        {
            get
            {
                return (string)this[propHiddenFieldName];
            }
            set
            {
                this[propHiddenFieldName] = value;
            }
        }

        [ConfigurationProperty("tokenHeaderName")]
        public string TokenHeaderName
        {
            get
            {
                return (string)this[propTokenHeaderName];
            }
            set
            {
                this[propTokenHeaderName] = value;
            }
        }

        [ConfigurationProperty("throwOnFailure")]
        public bool ThrowOnFailure
        {
            get
            {
                return (bool)this[propThrowOnFailure];
            }
            set
            {
                this[propThrowOnFailure] = value;
            }
        }

        [ConfigurationProperty("enabledOnServices")]
        public bool EnabledOnServices
        {
            // The getter returns the stored value ANDed with Enabled, so enabled="false" with
            // enabledOnServices="true" reads false. The setter stores only the raw attribute, so
            // setting true does not guarantee that the getter returns true.
            get { return (bool)this[propEnabledOnServices] && Enabled; }
            set { this[propEnabledOnServices] = value; }
        }

        [ConfigurationProperty("enabledOnPages")]
        public bool EnabledOnPages
        {
            // This follows the same rule as EnabledOnServices: with enabled="true" and
            // enabledOnPages left at its default of true it reads true, and setting enabled to
            // false makes it read false.
            get { return (bool)this[propEnabledOnPages] && Enabled; }
            set { this[propEnabledOnPages] = value; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }

        private static ConfigurationPropertyCollection IntializeProperties()
        {
            ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection
            {
                propEnabled,
                propTokenName,
                propThrowOnFailure,
                propEnabledOnServices,
                propEnabledOnPages,
                propHiddenFieldName,
                propTokenHeaderName
            };
            return properties;
        }
    }
}
