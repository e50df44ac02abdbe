using System;
using System.ComponentModel;
using System.Reflection;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// A description read from the static string property named by the key on
	/// DescriptionResourceType (a strongly typed resource class); the key itself when there is none.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		public LocalizedDescriptionAttribute(string descriptionKey)
			: base(descriptionKey)
		{
		}

		public Type DescriptionResourceType { get; set; }

		public override string Description
		{
			get { return Lookup(DescriptionResourceType, DescriptionValue); }
		}

		internal static string Lookup(Type resourceType, string key)
		{
			var property = resourceType == null ? null : resourceType.GetProperty(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			return property != null && property.PropertyType == typeof(string) ? (string)property.GetValue(null, null) : key;
		}
	}
}
