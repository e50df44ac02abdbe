/*
 * Holds the component entries and keys each one by its type string, so two entries with the same
 * type share one key in the configuration system.
 */
namespace SelleZo.Sequence.Jobs.Configuration
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Defines configuration element cllection used by sequence.engine/jobs/components element.
    /// </summary>
    [ConfigurationCollection(typeof(JobHostComponentConfigurationElement))]
    public sealed class JobHostComponentsConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new JobHostComponentConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The cast assumes every element was created by CreateNewElement.
            return ((JobHostComponentConfigurationElement)element).Type;
        }
    }
}
