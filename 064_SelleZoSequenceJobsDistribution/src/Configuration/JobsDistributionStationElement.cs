using System.Configuration;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    /// <summary>
    /// One "station" entry in the configuration, keyed by name. Unset attributes take the defaults
    /// declared on the child elements.
    /// </summary>
    public class JobsDistributionStationElement : ConfigurationElement
    {
        /// <summary>
        /// Name of this group
        /// </summary>
        /// <value>The name.</value>
        [ConfigurationProperty("name", IsRequired = false, IsKey = true, DefaultValue = "default"),
         StringValidator(InvalidCharacters = "  ~!@#$%^&*()[]{}/;’\"|\\")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Gets or sets the timing options element.
        /// </summary>
        /// <value>The timing options element.</value>
        [ConfigurationProperty("timing", IsRequired = false)]
        private JobsDistributionTimingOptionsElement TimingOptionsElement
        {
            get { return (JobsDistributionTimingOptionsElement)this["timing"]; }
        }

        /// <summary>
        /// Gets or sets the message options.
        /// </summary>
        /// <value>The message options.</value>
        [ConfigurationProperty("message", IsRequired = false)]
        public JobsDistributionMessageOptionsElement MessageOptions
        {
            get { return (JobsDistributionMessageOptionsElement)this["message"]; }
        }

        public TimingOptions TimingOptions
        {
            // Returns a new TimingOptions instance on every call.
            get { return TimingOptionsElement.ToTimingOptions(); }
        }
    }
}
