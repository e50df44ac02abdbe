/*
 * Collection of custom assembly entries keyed by their configured Type, so a repeated type in one
 * file is rejected when the section loads. Items use the default add tag.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    [ConfigurationCollection(typeof(CustomAssemblyConfigurationElement))]
    class CustomAssemblyConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new CustomAssemblyConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as CustomAssemblyConfigurationElement).Type;
        }
    }
}
