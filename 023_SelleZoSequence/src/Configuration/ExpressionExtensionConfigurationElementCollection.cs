using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// The add, remove and clear entries of the "expressions" section, keyed by extension name.
	/// </summary>
	[ConfigurationCollection(typeof(ExpressionExtensionConfigurationElement))]
	public sealed class ExpressionExtensionConfigurationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ExpressionExtensionConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ExpressionExtensionConfigurationElement)element).Key;
		}
	}
}
