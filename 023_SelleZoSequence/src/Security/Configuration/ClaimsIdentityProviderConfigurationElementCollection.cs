using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	public sealed class ClaimsIdentityProviderConfigurationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ClaimsIdentityProviderConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ClaimsIdentityProviderConfigurationElement)element).Name;
		}
	}
}
