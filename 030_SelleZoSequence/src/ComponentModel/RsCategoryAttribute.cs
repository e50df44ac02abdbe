/*
 * A category attribute whose text is a resource key, looked up through a supplied resource manager
 * accessor that defaults to Rs.ResourceManager.
 */
using System;
using System.ComponentModel;
using System.Resources;
using SelleZo.Sequence.BuiltInCommands;

namespace SelleZo.Sequence.ComponentModel
{
	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		private Func<ResourceManager> resourceAccessor = null;

		public RsCategoryAttribute(string category) : this(category, () => Rs.ResourceManager) { }

		public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor)
			: base(category)
		{
			this.resourceAccessor = resourceAccessor;
		}

		protected override string GetLocalizedString(string value)
		{
			// A key missing from the resources yields null, and CategoryAttribute then keeps the
			// key itself as the category.
			return resourceAccessor().GetString(value);
		}

	}
}
