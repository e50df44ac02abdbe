using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// Sign-in with claims from a WS-Federation identity provider: whether it is on, where refused
	/// users go, and which claims identify a user.
	/// </summary>
	public sealed class ClaimsAuthenticationConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
		}

		[ConfigurationProperty("signoutFromSts", DefaultValue = false)]
		public bool SignoutFromSts
		{
			get { return (bool)this["signoutFromSts"]; }
		}

		[ConfigurationProperty("accessDeniedUrl", DefaultValue = "")]
		public string AccessDeniedUrl
		{
			get { return (string)this["accessDeniedUrl"]; }
		}

		[ConfigurationProperty("ssoEnabled", DefaultValue = false)]
		public bool SsoEnabled
		{
			get { return (bool)this["ssoEnabled"]; }
		}

		[ConfigurationProperty("loginUrl", DefaultValue = "")]
		public string LoginUrl
		{
			get { return (string)this["loginUrl"]; }
		}

		[ConfigurationProperty("logoutUrl", DefaultValue = "")]
		public string LogoutUrl
		{
			get { return (string)this["logoutUrl"]; }
		}

		[ConfigurationProperty("identityProviders")]
		[ConfigurationCollection(typeof(ClaimsIdentityProviderConfigurationElement))]
		public ClaimsIdentityProviderConfigurationElementCollection IdentityProviders
		{
			get { return (ClaimsIdentityProviderConfigurationElementCollection)this["identityProviders"]; }
		}

		[ConfigurationProperty("identityClaims")]
		[ConfigurationCollection(typeof(ClaimConfigurationElement))]
		public ClaimConfigurationElementCollection IdentityClaims
		{
			get { return (ClaimConfigurationElementCollection)this["identityClaims"]; }
		}
	}
}
