/*
 * Display name attribute resolved from a resource key at construction; the one-argument
 * constructor chains to the two-argument one, then looks the key up again in Rs.ResourceManager.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
	{
		public RsDisplayNameAttribute(string name) :
			this(name, () => Rs.ResourceManager)
		{
			DisplayNameValue = Rs.ResourceManager.GetString(name);
		}

		public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
		{
			DisplayNameValue = resourceAccessor().GetString(name);
		}
	}
}
