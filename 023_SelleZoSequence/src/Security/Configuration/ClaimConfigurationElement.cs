using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// A claim (type and original issuer) whose value names the user, and the authentication type
	/// the user is then looked up by.
	/// </summary>
	public sealed class ClaimConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("claimType", IsRequired = true, IsKey = true)]
		public string ClaimType
		{
			get { return (string)this["claimType"]; }
		}

		[ConfigurationProperty("originalIssuer", IsRequired = true, IsKey = true)]
		public string OriginalIssuer
		{
			get { return (string)this["originalIssuer"]; }
		}

		[ConfigurationProperty("authenticationType", IsRequired = true)]
		public string AuthenticationType
		{
			get { return (string)this["authenticationType"]; }
		}
	}
}
