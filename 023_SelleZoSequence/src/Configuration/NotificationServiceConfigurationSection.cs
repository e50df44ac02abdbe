namespace SelleZo.Sequence.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Represents the notification service configuration section.
    /// </summary>
    public sealed class NotificationServiceConfigurationSection : SequenceConfigurationSectionBase
    {
        /// <summary>
        /// The three keys are static and shared by all instances of the section.
        /// </summary>
        private static readonly ConfigurationProperty propEnabled;
        private static readonly ConfigurationProperty propLocalOnly;
        private static readonly ConfigurationProperty propScope;

        private static readonly ConfigurationPropertyCollection properties;

        /// <summary>
        /// Initializes static members of the <see cref="NotificationServiceConfigurationSection"/> class.
        /// </summary>
        static NotificationServiceConfigurationSection()
        {
            // Listening is on by default. When localOnly is false, which is the default, events
            // from all service instances are considered, not only those relevant to this one.
            propEnabled = new ConfigurationProperty("enabled", typeof(bool), true);
            propLocalOnly = new ConfigurationProperty("localOnly", typeof(bool), false);
            // An empty string is the default scope, so code that reads Scope receives an empty
            // string rather than null when the attribute is omitted.
            propScope = new ConfigurationProperty("scope", typeof(string), string.Empty);

            properties = new ConfigurationPropertyCollection();
            properties.Add(propEnabled);
            properties.Add(propLocalOnly);
            properties.Add(propScope);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the notification service will listen for WAIT ON expressions.
        /// </summary>
        ///  <value>A <see cref="System.Boolean"/> value that indicates whether the service is enabled.</value>
        [ConfigurationProperty("enabled")]
        public bool Enabled
        {
            get { return (bool)base[propEnabled]; }
            set { base[propEnabled] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the WAIT ON expressions will only be listened on the
        /// specified service instance.
        /// </summary>
        /// <value>A <see cref="System.Boolean"/> value that indicates if the service will only listen to local service instance relevant 
        /// events.</value>
        [ConfigurationProperty("localOnly")]
        public bool LocalOnly
        {
            get { return (bool)base[propLocalOnly]; }
            set { base[propLocalOnly] = value; }
        }

        /// <summary>
        /// Gets or sets the scope that will be used to listen on WAIT ON expressions.
        /// </summary>
        /// <value>A <see cref="System.String"/> value that defines the scope.</value>
        [ConfigurationProperty("scope")]
        public string Scope
        {
            get { return (string)base[propScope]; }
            set { base[propScope] = value; }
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
