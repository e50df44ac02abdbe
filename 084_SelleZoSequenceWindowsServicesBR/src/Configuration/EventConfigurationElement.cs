/*
 * One event registration of the serviceEvents section: an IEvent type, resolved from its name, and
 * an event name. Both are marked IsKey, so the pair together identifies an entry.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.Events;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class EventConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IEvent))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }

        [ConfigurationProperty("eventName", IsRequired = true, IsKey = true)]
        public string EventName
        {
            get { return (string)base["eventName"]; }
            set { base["eventName"] = value; }
        }
    }
}
