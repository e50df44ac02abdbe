/*
 * A display-name attribute that resolves its resource key at construction, using
 * Rs.ResourceManager unless another accessor is given. A missing key leaves a null display name.
 */
using System;
using System.ComponentModel;
using System.Resources;
using SelleZo.Sequence.BuiltInCommands;

namespace SelleZo.Sequence.ComponentModel
{
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		public RsDisplayNameAttribute(string name)
			: this(name, () => Rs.ResourceManager)
		{
			base.DisplayNameValue = Rs.ResourceManager.GetString(name);
		}

		public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
		{
			base.DisplayNameValue = resourceAccessor().GetString(name);
		}
	}
}
