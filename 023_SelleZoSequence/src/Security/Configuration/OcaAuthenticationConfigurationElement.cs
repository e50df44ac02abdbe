using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// Whether requests of the office client add-in are authenticated on each call.
	/// </summary>
	public sealed class OcaAuthenticationConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
		}
	}
}
