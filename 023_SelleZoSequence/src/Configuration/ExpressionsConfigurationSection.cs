/*
 * Defines the expressions configuration section, whose single property "extensions" holds a
 * collection of expression extension elements. The property is marked as the default collection,
 * so its child elements sit directly under the section element without a wrapper element. The
 * property definition is built once in the static constructor and served through the Properties
 * override.
 */
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
    /// <summary>
    /// Represents expressions configuration section in Sequence web.config file.
    /// </summary>
    public sealed class ExpressionsConfigurationSection : ConfigurationSection
    {
        private static ConfigurationPropertyCollection properties;
        private static readonly ConfigurationProperty propExtensions;

        static ExpressionsConfigurationSection()
        {
            propExtensions = new ConfigurationProperty
            (
                "extensions",
                typeof(ExpressionExtensionConfigurationElementCollection),
                null,
                ConfigurationPropertyOptions.IsDefaultCollection
            );

            properties = new ConfigurationPropertyCollection();
            properties.Add(propExtensions);
        }

        [ConfigurationProperty("extensions")]
        public ExpressionExtensionConfigurationElementCollection Extensions => (ExpressionExtensionConfigurationElementCollection)base[propExtensions];

        protected override ConfigurationPropertyCollection Properties => properties;
    }
}
