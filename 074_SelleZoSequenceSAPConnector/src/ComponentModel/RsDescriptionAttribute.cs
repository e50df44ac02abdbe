/*
 * Description attribute whose constructor argument is a resource key, resolved lazily: the first
 * read of Description replaces the stored key with the text from the resource manager
 * (Rs.ResourceManager unless another accessor is given), and the replaced flag stops any further
 * lookups.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	[AttributeUsage(AttributeTargets.All)]
	internal class RsDescriptionAttribute : DescriptionAttribute
	{
		readonly Func<ResourceManager> resourceAccessor;
		bool replaced;

		public RsDescriptionAttribute(string description)
			: this(description, () => Rs.ResourceManager)
		{
		}

		public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor)
			: base(description)
		{
			this.resourceAccessor = resourceAccessor;
		}

		public override string Description
		{
			get
			{
				if (!replaced)
				{
					replaced = true;
					DescriptionValue = resourceAccessor().GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
