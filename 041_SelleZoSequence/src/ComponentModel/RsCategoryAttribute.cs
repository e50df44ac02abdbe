using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 041's own copy of the localized category attribute; the category is a key in this assembly's
	/// resources (SelleZo.Sequence.RsEx).
	/// </summary>
	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		private Func<ResourceManager> resourceAccessor = null;

		public RsCategoryAttribute(string category) : this(category, () => RsEx.ResourceManager) { }

		public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor)
			: base(category)
		{
			this.resourceAccessor = resourceAccessor;
		}

		protected override string GetLocalizedString(string value)
		{
			return resourceAccessor().GetString(value);
		}
	}
}
