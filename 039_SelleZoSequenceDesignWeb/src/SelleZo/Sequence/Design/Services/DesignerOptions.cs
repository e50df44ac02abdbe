/*
 * Base for an options object that keeps its values in a name-keyed dictionary and raises
 * PropertyChanged whenever a value actually changes. Derived classes write properties through Set
 * and read them through Get.
 */
namespace SelleZo.Sequence.Design.Services
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    [Serializable]
    public abstract class DesignerOptions : INotifyPropertyChanged
    {
        private Dictionary<string, object> properties;

        public DesignerOptions()
        {
            this.properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// The first Set of a name always notifies; later Sets with an equal value return silently.
        /// The cast throws if the stored value is of another type.
        /// </summary>
        protected void Set<T>(string propertyName, T propertyValue)
        {
            object currentValue;

            if (this.properties.TryGetValue(propertyName, out currentValue) &&
                EqualityComparer<T>.Default.Equals((T)currentValue, propertyValue))
            {
                return;
            }

            this.properties[propertyName] = propertyValue;
            this.OnPropertyChanged(propertyName);
        }

        protected T Get<T>(string propertyName)
        {
            return this.Get<T>(propertyName, default(T));
        }

        /// <summary>
        /// Returns the stored value, even null, when the name exists, otherwise the supplied
        /// default.
        /// </summary>
        protected T Get<T>(string propertyName, T defaultValue)
        {
            object value;

            if (this.properties.TryGetValue(propertyName, out value))
            {
                return (T)value;
            }

            return defaultValue;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Handlers are excluded from serialization so subscribers are not carried along with the
        /// options.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
