/*
 * Exposes the `sequence.engine/mimeTypes` section, with a `fileLocation` string and a
 * `reloadOnChanges` flag. Both are registered in a static property collection that `Properties`
 * returns to the configuration system.
 */
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	public sealed class MimeTypesConfigurationSection : ConfigurationSection
	{
		static ConfigurationPropertyCollection properties;
		static readonly ConfigurationProperty propFileLocation = new ConfigurationProperty("fileLocation",
			typeof(string), null, null, null, ConfigurationPropertyOptions.None);
		/// <summary>
		/// `reloadOnChanges` defaults to false, so it stays off unless the attribute is given.
		/// </summary>
		static readonly ConfigurationProperty propReloadOnChanges = new ConfigurationProperty("reloadOnChanges",
			typeof(bool), false, null, null, ConfigurationPropertyOptions.None);

		static MimeTypesConfigurationSection()
		{
			properties = new ConfigurationPropertyCollection();
			properties.Add(propFileLocation);
			properties.Add(propReloadOnChanges);
		}

		public static MimeTypesConfigurationSection Current
		{
			get
			{
				// Each access asks `ConfigurationManager` again; the result is null if the section
				// is not declared.
				return (MimeTypesConfigurationSection)ConfigurationManager.GetSection("sequence.engine/mimeTypes");
			}
		}

		[ConfigurationProperty("fileLocation", IsKey = true)]
		public string FileLocation
		{
			// `fileLocation` has no default, so this returns null when the attribute is absent.
			get { return (string)this[propFileLocation]; }
			set { this[propFileLocation] = value; }
		}

		[ConfigurationProperty("reloadOnChanges")]
		public bool ReloadOnChanges
		{
			get { return (bool)this[propReloadOnChanges]; }
			set { this[propReloadOnChanges] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
