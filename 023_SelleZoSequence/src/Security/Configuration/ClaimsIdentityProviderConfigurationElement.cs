using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// An identity provider users may sign in with: its name, identifier, home realm and address.
	/// </summary>
	public sealed class ClaimsIdentityProviderConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get { return (string)this["name"]; }
		}

		[ConfigurationProperty("uniqueIdentifier", IsRequired = true)]
		public string UniqueIdentifier
		{
			get { return (string)this["uniqueIdentifier"]; }
		}

		[ConfigurationProperty("homeRealm", DefaultValue = "")]
		public string HomeRealm
		{
			get { return (string)this["homeRealm"]; }
		}

		[ConfigurationProperty("url", IsRequired = true)]
		public string Url
		{
			get { return (string)this["url"]; }
		}
	}
}
