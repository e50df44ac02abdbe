using System;
using System.Configuration;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// Base for sections that accept free-form attributes beyond their declared ones.
	/// </summary>
	public abstract class SequenceConfigurationSectionBase : ConfigurationSection
	{
		NameValueCollection parameters;

		public SequenceConfigurationSectionBase()
		{
			this.parameters = new NameValueCollection();
		}

		/// <summary>
		/// Each unknown attribute is kept in Parameters and also registered as a string property,
		/// so it is accepted instead of raising a configuration error.
		/// </summary>
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
		{
			parameters.Add(name, value);
			ConfigurationProperty prop = new ConfigurationProperty(name, typeof(string), null, null, null, ConfigurationPropertyOptions.None);
			Properties.Add(prop);
			// Mono's configuration system knows only the properties an element had when it was
			// created and refuses to store this one; the value is still kept in Parameters, and the
			// property is taken out again, since Mono reads every listed property when it hashes
			// the section (as ASP.NET does for each section of a web.config).
			try
			{
				base[prop] = value;
			}
			catch (InvalidOperationException)
			{
				Properties.Remove(name);
			}
			return true;
		}

		public NameValueCollection Parameters
		{
			get { return parameters; }
		}
	}
}
