using System;
using System.ComponentModel;
using System.Reflection;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// A display name read from the static string property named by the key on NameResourceType
	/// (a strongly typed resource class); the key itself when there is none.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		public LocalizedDisplayNameAttribute(string displayNameKey)
			: base(displayNameKey)
		{
		}

		public Type NameResourceType { get; set; }

		public override string DisplayName
		{
			get { return LocalizedDescriptionAttribute.Lookup(NameResourceType, DisplayNameValue); }
		}
	}
}
