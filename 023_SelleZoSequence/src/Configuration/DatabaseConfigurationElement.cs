namespace SelleZo.Sequence.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using SelleZo.Sequence.Security.Crypto;

    /// <summary>
    /// Represents a database configuration element.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom element.")]
    public sealed class DatabaseConfigurationElement : SequenceConfigurationElementBase
    {
        private static readonly ConfigurationProperty propProvider;
        private static readonly ConfigurationProperty propConnectionString;
        private static readonly ConfigurationProperty propCredentials;
        private static readonly ConfigurationProperty propCommandTimeout;

        private static readonly ConfigurationPropertyCollection properties;

        static DatabaseConfigurationElement()
        {
            // The validator requires at least one character whenever a provider is given, but the
            // property options do not mark it required, although the attribute on the Provider
            // property says otherwise.
            propProvider = new ConfigurationProperty("provider", typeof(string), default(string), null, new StringValidator(1), ConfigurationPropertyOptions.None);
            propConnectionString = new ConfigurationProperty("connectionString", typeof(string), default(string), null, new StringValidator(1), ConfigurationPropertyOptions.IsRequired);
            // An empty string is the default, so ConnectionString returns the stored connection
            // string unchanged unless credentials are set.
            propCredentials = new ConfigurationProperty("credentials", typeof(string), string.Empty);
            propCommandTimeout = new ConfigurationProperty("commandTimeout", typeof(int), 30, ConfigurationPropertyOptions.None);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propProvider);
            properties.Add(propConnectionString);
            properties.Add(propCredentials);
            properties.Add(propCommandTimeout);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfigurationElement"/> class.
        /// </summary>
        public DatabaseConfigurationElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DatabaseConfigurationElement"/> class.
        /// </summary>
        /// <param name="provider">The database provider.</param>
        /// <param name="connectionString">The database connection string.</param>
        /// <param name="credentials">The database credentials.</param>
        public DatabaseConfigurationElement(string provider, string connectionString, string credentials)
        {
            Provider = provider;
            // The value goes to the raw stored string; the public ConnectionString is read-only
            // and derived from this value.
            OriginalConnectionString = connectionString;
            Credentials = credentials;
        }

        /// <summary>
        /// Gets or sets the database provider.
        /// </summary>
        /// <value>The database provider.</value>
        [ConfigurationProperty("provider", IsRequired = true)]
        public string Provider
        {
            get { return (string)base[propProvider]; }
            set { base[propProvider] = value; }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            // The result is built on every read, and when credentials are present they are
            // decrypted each time.
            get
            {
                if (string.IsNullOrEmpty(Credentials))
                {
                    return OriginalConnectionString;
                }

                // The credentials value is stored encrypted; only the decrypted segment is
                // appended, so the text in the file is never used directly as connection string
                // parameters.
                LegacyCryptoProvider cryptoProvider = new LegacyCryptoProvider();

                string segment = cryptoProvider.Decrypt(Credentials);
                // Trailing semicolons are trimmed before one separator is added, so "Server=a;"
                // plus the segment "User Id=u" gives "Server=a;User Id=u" rather than a doubled
                // separator.
                return OriginalConnectionString
                    .TrimEnd(new[] { ';' }) + ";" + segment;
            }
        }

        /// <summary>
        /// Gets or sets the original connection string.
        /// </summary>
        /// <value>The original connection string.</value>
        /// <remarks>
        /// If this string contains credentials information, then the <see cref="P:Credentials"/> property is ignored.
        /// </remarks>
        [ConfigurationProperty("connectionString", IsRequired = true)]
        public string OriginalConnectionString
        {
            get { return (string)base[propConnectionString]; }
            set { base[propConnectionString] = value; }
        }

        /// <summary>
        /// Gets or sets the database credentials.
        /// </summary>
        /// <value>A semicolon separated string containing the credentials values.</value>
        [ConfigurationProperty("credentials")]
        public string Credentials
        {
            get { return (string)base[propCredentials]; }
            set { base[propCredentials] = value; }
        }

        /// <summary>
        /// Gets or sets the database command timeout.
        /// </summary>
        /// <value>The timeout in seconds.</value>
        [ConfigurationProperty("commandTimeout")]
        public int CommandTimeout
        {
            get { return (int)base[propCommandTimeout]; }
            set { base[propCommandTimeout] = value; }
        }

        /// <summary>
        /// Because the key includes the decrypted connection string, two elements that differ only
        /// in how their credentials are split between the two attributes can still produce the same
        /// key.
        /// </summary>
        internal string Key
        {
            get { return "provider=" + Provider + " | connectionString=" + ConnectionString; }
        }

        /// <summary>
        /// Overrides <see cref="P:ConfigurationElement.Properties"/>.
        /// </summary>
        /// <value>Returns the <see cref="T:ConfigurationPropertyCollection"/> with the properties.</value>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
