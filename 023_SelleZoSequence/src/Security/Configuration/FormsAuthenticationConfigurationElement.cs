using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// Sign-in with user name and password on a login page.
	/// </summary>
	public sealed class FormsAuthenticationConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
		}

		[ConfigurationProperty("web")]
		public WebFormsAuthenticationConfigurationElement Web
		{
			get { return (WebFormsAuthenticationConfigurationElement)this["web"]; }
		}
	}
}
