/*
 * A description attribute whose constructor argument is a resource key. The first read of
 * Description replaces the key with the looked-up text, and later reads return the stored text.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Text;
using SelleZo.Sequence.BuiltInCommands;

namespace SelleZo.Sequence.ComponentModel
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class RsDescriptionAttribute : DescriptionAttribute
	{
		private Func<ResourceManager> resourceAccessor = null;
		private bool replaced;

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
				// The flag is set before the lookup, so a lookup that fails is not retried.
				if(!replaced)
				{
					replaced = true;
					base.DescriptionValue = resourceAccessor().GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
