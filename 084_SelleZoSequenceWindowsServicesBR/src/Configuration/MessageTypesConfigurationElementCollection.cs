/*
 * Collection of message type entries keyed by their Guid id; a second entry with the same id in
 * one file is rejected when the section loads.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    [ConfigurationCollection(typeof(MessageTypeConfigurationElement))]
    class MessageTypesConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new MessageTypeConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((MessageTypeConfigurationElement)element).Id;
        }
    }
}
