using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 041's own copy of the localized description attribute; the description is a key in this assembly's
	/// resources (SelleZo.Sequence.RsEx).
	/// </summary>
	internal sealed class RsDescriptionAttribute : DescriptionAttribute
	{
		public RsDescriptionAttribute(string description)
			: this(description, () => RsEx.ResourceManager)
		{
		}

		public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor)
		{
			base.DescriptionValue = resourceAccessor().GetString(description);
		}
	}
}
