/*
 * Exposes the `sequence.engine/resources` section, which holds where ResX files live and which
 * global resource names to use. Four string properties are built once in the static constructor
 * and handed to the configuration system through `Properties`. Each accessor reads and writes
 * through its static `ConfigurationProperty`.
 */
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	public sealed class ResourcesConfigurationSection : ConfigurationSection
	{
		static ConfigurationPropertyCollection properties;
		/// <summary>
		/// Has no default value; `ResXFilesLocation` is also marked required.
		/// </summary>
		static readonly ConfigurationProperty propResXFilesLocation = new ConfigurationProperty("resXFilesLocation",
			typeof(string), null, null, null, ConfigurationPropertyOptions.None);
		/// <summary>
		/// Defaults to `"Sequence"` when the attribute is missing.
		/// </summary>
		static readonly ConfigurationProperty propGlobalResourcePath = new ConfigurationProperty("globalResourcePath",
			typeof(string), "Sequence", null, null, ConfigurationPropertyOptions.None);
		/// <summary>
		/// Also defaults to `"Sequence"`, so path and name match unless one of them is configured.
		/// </summary>
		static readonly ConfigurationProperty propGlobalResourceName = new ConfigurationProperty("globalResourceName",
			typeof(string), "Sequence", null, null, ConfigurationPropertyOptions.None);
		/// <summary>
		/// Optional with no default, so `ExternalGlobalResourceName` returns null when the
		/// attribute is not set.
		/// </summary>
		static readonly ConfigurationProperty propExternalGlobalResourceName = new ConfigurationProperty("externalGlobalResourceName",
			typeof(string), null, null, null, ConfigurationPropertyOptions.None);

		static ResourcesConfigurationSection()
		{
			properties = new ConfigurationPropertyCollection();
			properties.Add(propResXFilesLocation);
			properties.Add(propGlobalResourcePath);
			properties.Add(propGlobalResourceName);
			properties.Add(propExternalGlobalResourceName);
		}

		public static ResourcesConfigurationSection Current
		{
			get
			{
				// Returns null when the section is not declared in the configuration.
				return (ResourcesConfigurationSection)ConfigurationManager.GetSection("sequence.engine/resources");
			}
		}

		[ConfigurationProperty("resXFilesLocation", IsRequired = true)]
		public string ResXFilesLocation
		{
			get { return (string)this[propResXFilesLocation]; }
			set { this[propResXFilesLocation] = value; }
		}

		[ConfigurationProperty("globalResourcePath", IsRequired = true)]
		public string GlobalResourcePath
		{
			get { return (string)this[propGlobalResourcePath]; }
			set { this[propGlobalResourcePath] = value; }
		}

		[ConfigurationProperty("globalResourceName", IsRequired = true)]
		public string GlobalResourceName
		{
			get { return (string)this[propGlobalResourceName]; }
			set { this[propGlobalResourceName] = value; }
		}

		[ConfigurationProperty("externalGlobalResourceName")]
		public string ExternalGlobalResourceName
		{
			get { return (string)this[propExternalGlobalResourceName]; }
			set { this[propExternalGlobalResourceName] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
