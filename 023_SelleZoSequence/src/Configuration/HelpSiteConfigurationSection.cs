/*
 * Exposes the required `url` attribute of the `sequence.engine/helpSite` section. The static
 * constructor builds the single-property collection that `Properties` returns, and `Url` reads and
 * writes through that property.
 */
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	public sealed class HelpSiteConfigurationSection : ConfigurationSection
	{
		static ConfigurationPropertyCollection properties;
		static readonly ConfigurationProperty url = new ConfigurationProperty("url",
			typeof(string), null, null, null, ConfigurationPropertyOptions.None);

		static HelpSiteConfigurationSection()
		{
			properties = new ConfigurationPropertyCollection();
			properties.Add(url);
		}

		public static HelpSiteConfigurationSection Current
		{
			get
			{
				// `GetSection` yields null when the section is not declared, so callers of
				// `Current` must allow for that.
				return (HelpSiteConfigurationSection)ConfigurationManager.GetSection("sequence.engine/helpSite");
			}
		}

		[ConfigurationProperty("url", IsRequired = true)]
		public string Url
		{
			get { return (string)this[url]; }
			set { this[url] = value; }
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}
	}
}
