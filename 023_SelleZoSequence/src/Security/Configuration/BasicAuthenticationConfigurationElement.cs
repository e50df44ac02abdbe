using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// Sign-in with HTTP basic authentication in the given realm.
	/// </summary>
	public sealed class BasicAuthenticationConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
		}

		[ConfigurationProperty("realm", DefaultValue = "")]
		public string Realm
		{
			get { return (string)this["realm"]; }
		}
	}
}
