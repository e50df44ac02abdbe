using System.Configuration;

namespace SelleZo.Sequence.Security.Configuration
{
	/// <summary>
	/// The "authentication" section: how users sign in.
	/// </summary>
	public sealed class AuthenticationConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Whether web requests must be signed in.
		/// </summary>
		[ConfigurationProperty("enabled", DefaultValue = true)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
		}

		/// <summary>
		/// Whether a signed-in web user becomes the thread's principal, or only the user of the
		/// security context.
		/// </summary>
		[ConfigurationProperty("impersonate", DefaultValue = false)]
		public bool Impersonate
		{
			get { return (bool)this["impersonate"]; }
		}

		[ConfigurationProperty("securityContextStoreMode", DefaultValue = SecurityContextStoreMode.HttpContextMode)]
		public SecurityContextStoreMode SecurityContextStoreMode
		{
			get { return (SecurityContextStoreMode)this["securityContextStoreMode"]; }
		}

		[ConfigurationProperty("forms")]
		public FormsAuthenticationConfigurationElement Forms
		{
			get { return (FormsAuthenticationConfigurationElement)this["forms"]; }
		}

		[ConfigurationProperty("basic")]
		public BasicAuthenticationConfigurationElement Basic
		{
			get { return (BasicAuthenticationConfigurationElement)this["basic"]; }
		}

		[ConfigurationProperty("oca")]
		public OcaAuthenticationConfigurationElement Oca
		{
			get { return (OcaAuthenticationConfigurationElement)this["oca"]; }
		}

		[ConfigurationProperty("claims")]
		public ClaimsAuthenticationConfigurationElement Claims
		{
			get { return (ClaimsAuthenticationConfigurationElement)this["claims"]; }
		}
	}
}
