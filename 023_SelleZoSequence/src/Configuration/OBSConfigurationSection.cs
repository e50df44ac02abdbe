using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// OBS Cache Settings 
	/// </summary>
	public class ObsConfigurationSection : ConfigurationSection
    {
        static ConfigurationProperty propUserCacheEnabled;
        static ConfigurationProperty propUserCacheCapacity;
        static ConfigurationProperty propUserProfileSettingsCacheEnabled;
        static ConfigurationProperty propUserProfileSettingsCacheCapacity;
        static ConfigurationProperty propGroupCacheEnabled;
        static ConfigurationProperty propGroupCacheCapacity;
        static ConfigurationProperty propOrganizationRoleCacheEnabled;
        static ConfigurationProperty propOrganizationRoleCacheCapacity;
        static ConfigurationPropertyCollection properties;

        /// <summary>
        /// Every cache is enabled by default with a capacity of 1000 entries, so an empty section
        /// still turns all four caches on.
        /// </summary>
        static ObsConfigurationSection()
        {
	        const bool yes = true;

            propUserCacheEnabled = new ConfigurationProperty("userCacheEnabled", typeof(bool), yes);
            propUserCacheCapacity = new ConfigurationProperty("userCacheCapacity", typeof(int), 1000);
            propUserProfileSettingsCacheEnabled = new ConfigurationProperty("userProfileSettingsCacheEnabled", typeof(bool), yes);
            propUserProfileSettingsCacheCapacity = new ConfigurationProperty("userProfileSettingsCacheCapacity", typeof(int), 1000);
            propGroupCacheEnabled = new ConfigurationProperty("groupCacheEnabled", typeof(bool), yes);
            propGroupCacheCapacity = new ConfigurationProperty("groupCacheCapacity", typeof(int), 1000);
            propOrganizationRoleCacheEnabled = new ConfigurationProperty("organizationRoleCacheEnabled", typeof(bool), yes);
            propOrganizationRoleCacheCapacity = new ConfigurationProperty("organizationRoleCacheCapacity", typeof(int), 1000);

            // Only properties in this collection are read from configuration; an attribute added
            // later must be created above and listed here too.
            properties = new ConfigurationPropertyCollection { propUserCacheEnabled, propUserCacheCapacity, propUserProfileSettingsCacheEnabled, propUserProfileSettingsCacheCapacity, propGroupCacheEnabled, propGroupCacheCapacity, propOrganizationRoleCacheEnabled, propOrganizationRoleCacheCapacity };
        }

        /// <summary>
        /// Gets a value indicating whether to cache users.
        /// </summary>
        [ConfigurationProperty("userCacheEnabled")]
        public bool UserCacheEnabled
        {
            get { return (bool)this[propUserCacheEnabled]; }
        }

        /// <summary>
        /// Gets a the capacity for the user cache.
        /// </summary>
        [ConfigurationProperty("userCacheCapacity")]
        public int UserCacheCapacity
        {
            get { return (int)this[propUserCacheCapacity]; }
        }
      
        /// <summary>
        /// Gets a value indicating whether to cache user profile settings.
        /// </summary>
        [ConfigurationProperty("userProfileSettingsCacheEnabled")]
        public bool UserProfileSettingsCacheEnabled
        {
            get { return (bool)this[propUserProfileSettingsCacheEnabled]; }
        }

        /// <summary>
        /// Gets a the capacity for the user profile settings cache.
        /// </summary>
        [ConfigurationProperty("userCacheCapacity")]
        public int UserProfileSettingsCacheCapacity
        {
            get { return (int)this[propUserProfileSettingsCacheCapacity]; }
        }
      
        /// <summary>
        /// Gets a value indicating whether to cache groups.
        /// </summary>
        [ConfigurationProperty("groupCacheEnabled")]
        public bool GroupCacheEnabled
        {
            get { return (bool)this[propGroupCacheEnabled]; }
        }

        /// <summary>
        /// Gets a the capacity for the group cache.
        /// </summary>
        [ConfigurationProperty("groupCacheCapacity")]
        public int GroupCacheCapacity
        {
            get { return (int)this[propGroupCacheCapacity]; }
        }

        /// <summary>
        /// Gets a value indicating whether to cache OrganizationRoles.
        /// </summary>
        [ConfigurationProperty("organizationRoleCacheEnabled")]
        public bool OrganizationRoleCacheEnabled
        {
            get { return (bool)this[propOrganizationRoleCacheEnabled]; }
        }

        /// <summary>
        /// Gets a the capacity for the organizationRole cache.
        /// </summary>
        [ConfigurationProperty("organizationRoleCacheCapacity")]
        public int OrganizationRoleCacheCapacity
        {
            get { return (int)this[propOrganizationRoleCacheCapacity]; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
