using System;
using System.Configuration;

namespace SelleZo.Sequence.Jobs.Design.Configuration
{
    /// <summary>
    /// Defines the configuration elements collection for components in config file  
    /// </summary>
    [ConfigurationCollection(typeof(DesigntimeJobHostComponentConfigurationElement))]
    public class DesigntimeJobHostComponentsConfigurationElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Creates a new element within component configuration elements collection 
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            // Elements are keyed by their type name, so the same type cannot be listed twice in
            // the collection.
            return new DesigntimeJobHostComponentConfigurationElement();
        }

        /// <summary>
        /// Gets the key value within component configuration elements collection 
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((DesigntimeJobHostComponentConfigurationElement)element).Type;
        }
    }

    /// <summary>
    ///  Defines the design-time job host configuration section
    /// </summary>
    public class DesigntimeJobHostConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Defines the components property within the design-time job host configuration section
        /// </summary>
        [ConfigurationProperty("components")]
        public DesigntimeJobHostComponentsConfigurationElementCollection Components
        {
            // The collection is created by the configuration system and is empty when no
            // "components" element is present.
            get { return ((DesigntimeJobHostComponentsConfigurationElementCollection)(base["components"])); }
        }
    }

    /// <summary>
    /// Defines the configuration values for a component in config file
    /// </summary>
    public class DesigntimeJobHostComponentConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Defines the component Type property within component configuration elements
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        public String Type
        {
            get
            {
                return (String)base["type"];
            }
            set
            {
                base["type"] = value;
            }
        }
    }
}
