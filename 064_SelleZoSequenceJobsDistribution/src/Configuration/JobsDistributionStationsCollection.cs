using System.Configuration;

namespace SelleZo.Sequence.Jobs.Distribution.Configuration
{
    /// <summary>
    /// Station entries as a basic map. Each entry appears directly as a "station" element, without
    /// add/remove/clear tags.
    /// </summary>
    public class JobsDistributionStationsCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Gets the <see cref="JobsDistributionStationElement"/> with the specified name.
        /// </summary>
        /// <value>The <see cref="JobsDistributionStationElement"/>.</value>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public new JobsDistributionStationElement this[string name]
        {
            get
            {
                // Checks presence first so that a missing name returns null. This lets callers
                // fall back with the null-coalescing operator.
                if (this.IndexOf(name) < 0)
                {
                    return null;
                }

                return (JobsDistributionStationElement)this.BaseGet(name);
            }
        }

        /// <summary>
        /// Gets the <see cref="JobsDistributionStationElement"/> at the specified index.
        /// </summary>
        /// <value>The <see cref="JobsDistributionStationElement"/>.</value>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public JobsDistributionStationElement this[int index]
        {
            get
            {
                return (JobsDistributionStationElement)this.BaseGet(index);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobsDistributionStationsCollection"/> class.
        /// </summary>
        public JobsDistributionStationsCollection()
        {
            // Makes the collection parse child elements named "station".
            AddElementName = ElementName;
        }

        /// <summary>
        /// Indexes of.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public int IndexOf(string name)
        {
            // The match ignores case, so "Default" and "default" find the same entry. A null name
            // throws.
            name = name.ToLower();

            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name.ToLower() == name)
                {
                    return i;
                }
            }

            // -1 means no entry has this name.
            return -1;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new JobsDistributionStationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The name is the key, so two entries with the same name are a duplicate.
            return ((JobsDistributionStationElement)element).Name;
        }

        protected override string ElementName
        {
            get
            {
                return "station";
            }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }
    }
}
