using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 041's own copy of the localized display name attribute; the display name is a key in this assembly's
	/// resources (SelleZo.Sequence.RsEx).
	/// </summary>
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		public RsDisplayNameAttribute(string name)
			: this(name, () => RsEx.ResourceManager)
		{
		}

		public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
		{
			base.DisplayNameValue = resourceAccessor().GetString(name);
		}
	}
}
