/*
 * Describes one configured service event: a type that must implement IEvent, converted from its
 * name, together with the event name it is registered under.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.ADSS.Events;

namespace SelleZo.Sequence.WindowsServices.ADSS.Configuration
{
    internal class EventConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IEvent))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get
            {
                return ((Type)(base["type"]));
            }
            set
            {
                base["type"] = value;
            }
        }

        /// <summary>
        /// Both this and Type are marked as keys, so an element is identified by the pair rather
        /// than by either value alone.
        /// </summary>
        [ConfigurationProperty("eventName", IsRequired = true, IsKey = true)]
        public string EventName
        {
            get
            {
                return ((string)(base["eventName"]));
            }
            set
            {
                base["eventName"] = value;
            }
        }
    }
}
