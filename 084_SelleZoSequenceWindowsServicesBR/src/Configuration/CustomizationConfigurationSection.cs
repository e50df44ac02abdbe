/*
 * Exposes the customAssemblies section and its optional assemblies collection, loaded once through
 * the static Config property and cached for the process.
 */
using System.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    sealed class CustomizationConfigurationSection : ConfigurationSection
    {
        #region static members
        
        static CustomizationConfigurationSection config;
        /// <summary>
        /// Uses the same lazy caching as the other sections: the first call reads the section and
        /// later calls reuse it; a null result from an undeclared section is not cached.
        /// </summary>
        internal static CustomizationConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = (CustomizationConfigurationSection) 
                             ConfigurationManager.GetSection(CustomizationConfigurationSection.ConfigSectionName);
                }
                return config;
            }
        }

        internal static string ConfigSectionName
        {
            get
            {
                return "customAssemblies";
            }
        }
        
        #endregion

        #region properties
        /// <summary>
        /// Optional; when the element is absent it reads as an empty collection.
        /// </summary>
        [ConfigurationProperty("assemblies", IsRequired = false)]
        internal CustomAssemblyConfigurationElementCollection ElementCollection
        {
            get { return (CustomAssemblyConfigurationElementCollection) base["assemblies"]; }
        }
        #endregion
    }
}
