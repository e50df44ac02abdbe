/*
 * Declares the session settings element for a .NET configuration section. It holds eight optional
 * attributes: the lifetime values, an enabled flag, the authentication type name and the session
 * cookie's name, domain, path and secure flag. Each attribute is described once by a static
 * ConfigurationProperty descriptor, and the static constructor registers all of them in one shared
 * collection. The Properties override hands that collection to the base class. The typed
 * properties read and write the base indexer using the same descriptors, so an attribute missing
 * from the config file reads back as the descriptor's default.
 */
namespace SelleZo.Sequence.Web.Configuration
{
    using System.Configuration;

    public class SessionConfigurationElement : ConfigurationElement
    {
        #region Property descriptors

        /// <summary>
        /// Int attribute "lifetime"; reads as 20 when not configured.
        /// ConfigurationPropertyOptions.None makes it optional and not a collection key.
        /// </summary>
        private static readonly ConfigurationProperty propTokenLifetime = new ConfigurationProperty(
            "lifetime",
            typeof(int),
            20,
            ConfigurationPropertyOptions.None
        );

        /// <summary>
        /// Defaults to 1440. Nothing in this class checks it against Lifetime, so a configured
        /// value smaller than Lifetime is accepted as is.
        /// </summary>
        private static readonly ConfigurationProperty propMaxTokenLifetime = new ConfigurationProperty(
            "maxLifetime",
            typeof(int),
            1440,
            ConfigurationPropertyOptions.None
        );

        private static readonly ConfigurationProperty propEnabled = new ConfigurationProperty(
            "enabled",
            typeof(bool),
            true, //default is enabled
            ConfigurationPropertyOptions.None
        );

        /// <summary>
        /// Defaults to the literal "SequenceAuthentication" when the attribute is absent.
        /// </summary>
        private static readonly ConfigurationProperty propSessionAuthenticationTypeName = new ConfigurationProperty(
            "sessionAuthenticationTypeName",
            typeof(string),
            "SequenceAuthentication",
            ConfigurationPropertyOptions.None
        );

        private static readonly ConfigurationProperty propSessionCookieName = new ConfigurationProperty(
            "sessionCookieName",
            typeof(string),
            "SQSession",
            ConfigurationPropertyOptions.None
        );
        /// <summary>
        /// Defaults to an empty string rather than null, so SessionCookieDomain never returns null
        /// unless a caller assigns null.
        /// </summary>
        private static readonly ConfigurationProperty propSessionCookieDomain = new ConfigurationProperty(
            "sessionCookieDomain",
              typeof(string),
            string.Empty,
            ConfigurationPropertyOptions.None
        );
        /// <summary>
        /// Defaults to the root path "/".
        /// </summary>
        private static readonly ConfigurationProperty propSessionCookiePath = new ConfigurationProperty(
            "sessionCookiePath",
              typeof(string),
            "/",
            ConfigurationPropertyOptions.None
        );
        /// <summary>
        /// Defaults to false, so the secure flag stays off unless the config sets
        /// sessionCookieSecure="true".
        /// </summary>
        private static readonly ConfigurationProperty propSessionCookieSecure = new ConfigurationProperty(
            "sessionCookieSecure",
              typeof(bool),
            false,
            ConfigurationPropertyOptions.None
        );
        #endregion

        /// <summary>
        /// Shared by every instance and filled once. Static field initializers run before the
        /// static constructor body, so all descriptors are non-null when they are added.
        /// </summary>
        private static ConfigurationPropertyCollection properties;

        static SessionConfigurationElement()
        {
            properties = new ConfigurationPropertyCollection();
            properties.Add(propTokenLifetime);
            properties.Add(propMaxTokenLifetime);
            properties.Add(propEnabled);
            properties.Add(propSessionAuthenticationTypeName);
            properties.Add(propSessionCookieName);
            properties.Add(propSessionCookieDomain);
            properties.Add(propSessionCookiePath);
            properties.Add(propSessionCookieSecure);
        }

        /// <summary>
        /// The (int) cast cannot fail on configured values, because the descriptor declares
        /// typeof(int) and the base class converts the attribute text to that type while parsing.
        /// </summary>
        [ConfigurationProperty("lifetime")]
        public int Lifetime
        {
            get { return (int)base[propTokenLifetime]; }
            set { base[propTokenLifetime] = value; }
        }

        [ConfigurationProperty("maxLifetime")]
        public int MaxLifetime
        {
            get { return (int)base[propMaxTokenLifetime]; }
            set { base[propMaxTokenLifetime] = value; }
        }

        [ConfigurationProperty("sessionAuthenticationTypeName")]
        public string SessionAuthenticationTypeName
        {
            get { return (string)base[propSessionAuthenticationTypeName]; }
            set { base[propSessionAuthenticationTypeName] = value; }
        }

        [ConfigurationProperty("enabled")]
        public bool Enabled
        {
            get { return (bool)base[propEnabled]; }
            set { base[propEnabled] = value; }
        }

        [ConfigurationProperty("sessionCookieName")]
        public string SessionCookieName
        {
            get { return (string)base[propSessionCookieName]; }
            set { base[propSessionCookieName] = value; }
        }

        [ConfigurationProperty("sessionCookieSecure")]
        public bool SessionCookieSecure
        {
            get { return (bool)base[propSessionCookieSecure]; }
            set { base[propSessionCookieSecure] = value; }
        }
        [ConfigurationProperty("sessionCookieDomain")]
        public string SessionCookieDomain
        {
            get { return (string)base[propSessionCookieDomain]; }
            set { base[propSessionCookieDomain] = value; }
        }

        [ConfigurationProperty("sessionCookiePath")]
        public string SessionCookiePath
        {
            get { return (string)base[propSessionCookiePath]; }
            set { base[propSessionCookiePath] = value; }
        }
        /// <summary>
        /// Returning the static collection makes the base class parse and validate attributes
        /// against exactly these eight descriptors. With the default handling, any other attribute
        /// on the element is reported as unrecognized when the configuration loads.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }
    }
}
