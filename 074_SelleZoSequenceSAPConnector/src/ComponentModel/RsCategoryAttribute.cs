/*
 * Category attribute whose text is a resource key: CategoryAttribute calls GetLocalizedString on
 * the first read of Category, which looks the key up through the accessor, by default
 * Rs.ResourceManager.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	internal sealed class RsCategoryAttribute : CategoryAttribute
	{
		readonly Func<ResourceManager> resourceAccessor;

		public RsCategoryAttribute(string category)
			: this(category, () => Rs.ResourceManager)
		{
		}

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
