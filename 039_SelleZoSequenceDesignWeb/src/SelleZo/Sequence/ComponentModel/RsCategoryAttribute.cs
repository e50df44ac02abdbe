using System;
using System.ComponentModel;
using System.Resources;
using SelleZo.Sequence.Design;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// 039's own copy of the localized category attribute (023 and 041 hold theirs); the category name is
	/// a key in this assembly's resources (SelleZo.Sequence.Design.DesignRs) unless another resource
	/// manager is given.
	/// </summary>
	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		private Func<ResourceManager> resourceAccessor = null;

		public RsCategoryAttribute(string category) : this(category, () => DesignRs.ResourceManager) { }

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
