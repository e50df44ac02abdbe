using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 023's own copy of the localized display name attribute, reading SelleZo.Sequence.Rs.
	/// </summary>
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		public RsDisplayNameAttribute(string name)
			: this(name, () => Rs.ResourceManager)
		{
		}

		public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
		{
			base.DisplayNameValue = resourceAccessor().GetString(name);
		}
	}
}
