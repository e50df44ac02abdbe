using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 023's own copy of the localized description attribute, reading SelleZo.Sequence.Rs.
	/// </summary>
	internal sealed class RsDescriptionAttribute : DescriptionAttribute
	{
		public RsDescriptionAttribute(string description)
			: this(description, () => Rs.ResourceManager)
		{
		}

		public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor)
		{
			base.DescriptionValue = resourceAccessor().GetString(description);
		}
	}
}
