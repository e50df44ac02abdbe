/*
 * Collection of event registrations, written with the default add tag since no
 * ConfigurationCollection attribute names another.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class EventConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EventConfigurationElement();
        }

        /// <summary>
        /// Builds a two-item key from the type and the event name, in that order.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            EventConfigurationElement eventConfElement = (EventConfigurationElement)element;
            return new object[] { eventConfElement.Type, eventConfElement.EventName };
        }
    }
}
