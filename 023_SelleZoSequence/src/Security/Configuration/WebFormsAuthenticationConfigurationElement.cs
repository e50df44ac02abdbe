using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// The pages of forms sign-in, and whether the sign-in may be kept in a cookie.
	/// </summary>
	public sealed class WebFormsAuthenticationConfigurationElement : ConfigurationElement
	{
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

		[ConfigurationProperty("defaultUrl", DefaultValue = "")]
		public string DefaultUrl
		{
			get { return (string)this["defaultUrl"]; }
		}

		[ConfigurationProperty("accessDeniedUrl", DefaultValue = "")]
		public string AccessDeniedUrl
		{
			get { return (string)this["accessDeniedUrl"]; }
		}

		[ConfigurationProperty("cookieEnabled", DefaultValue = false)]
		public bool CookieEnabled
		{
			get { return (bool)this["cookieEnabled"]; }
		}
	}
}
