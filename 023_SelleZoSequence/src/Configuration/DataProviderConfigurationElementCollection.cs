using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// The add, remove and clear entries of the provider list in the "persistence" section, keyed by provider type name.
	/// </summary>
	[ConfigurationCollection(typeof(DataProviderConfigurationElement))]
	public sealed class DataProviderConfigurationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new DataProviderConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((DataProviderConfigurationElement)element).Key;
		}
	}
}
