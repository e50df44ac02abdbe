/*
 * Maps the packageProvider element, which carries one required, non-empty "type" attribute. Its
 * descriptor and property collection are built once in the static constructor and shared by every
 * instance.
 */
namespace SelleZo.Sequence.DataStreams.Configuration
{
    using System.Configuration;

    public sealed class DataStreamPackageProviderConfigurationElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty propType;
        private static ConfigurationPropertyCollection properties;

        static DataStreamPackageProviderConfigurationElement()
        {
            // StringValidator(1) rejects an empty string and IsRequired rejects a missing
            // attribute, so an empty or absent type fails validation when the section loads.
            propType = new ConfigurationProperty("type",
                typeof(string),
                null,
                null,
                new StringValidator(1),
                ConfigurationPropertyOptions.IsRequired
            );

            properties = new ConfigurationPropertyCollection();
            properties.Add(propType);
        }

        [ConfigurationProperty("type")]
        public string Type

        {
            get
            {
                return (string)this[propType];
            }

            set
            {
                this[propType] = value;
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return properties;
            }
        }
    }
}
