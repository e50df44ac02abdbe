/*
 * Maps one optional eventLogSourceName attribute to a string property on the diagnostics element
 * of the jobs section. A static constructor builds that single property once, and the Properties
 * override hands the shared collection to the configuration system, so this element recognises no
 * other attribute.
 */
namespace SelleZo.Sequence.Jobs.Configuration
{
    using System.Configuration;

    /// <summary>
    /// A configuration element within the sequence.engine/jobs/diagnostics element.
    /// </summary>
    public sealed class DiagnosticsElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty propEventLogSourceName;
        private static readonly ConfigurationPropertyCollection properties;

        static DiagnosticsElement()
        {
            // Options None makes the attribute optional and not a key. No converter or validator
            // is supplied, so any string is accepted as written.
            propEventLogSourceName = new ConfigurationProperty(
                 "eventLogSourceName",
                 typeof(string),
                 null,
                 null,
                 null,
                 ConfigurationPropertyOptions.None);
            properties = new ConfigurationPropertyCollection();
            properties.Add(propEventLogSourceName);
        }

        [ConfigurationProperty("eventLogSourceName")]
        public string EventLogSourceName
        {
            // The base indexer looks the value up by attribute name, which resolves to the
            // property registered in the static constructor.
            get { return (string)base["eventLogSourceName"]; }
            set { base["eventLogSourceName"] = value; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
