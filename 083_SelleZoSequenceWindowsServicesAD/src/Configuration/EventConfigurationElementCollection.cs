/*
 * Holds the event elements, creating an EventConfigurationElement for each entry and keying it by
 * an array built from its Type and EventName.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.ADSS.Configuration
{
    internal class EventConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EventConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            var item = (EventConfigurationElement)element;

            return new object[] { item.Type, item.EventName };
        }
    }
}
