using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	public sealed class ClaimConfigurationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ClaimConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			var claim = (ClaimConfigurationElement)element;
			return claim.ClaimType + "|" + claim.OriginalIssuer;
		}
	}
}
