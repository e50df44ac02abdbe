using System;
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// Configuration section that holds a type name.
	/// </summary>
	public sealed class TypeConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Type name.
		/// </summary>
		[ConfigurationProperty("type", DefaultValue = "", IsRequired = true, IsKey = false)]
		public string Type
		{
			get
			{
				return (string)this["type"];
			}

			set
			{
				this["type"] = value;
			}
		}
	}
}
