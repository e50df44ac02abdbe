/*
 * Marker attribute for fields and properties, carrying no data.
 */
using System;

namespace SelleZo.Sequence.Dynamic
{

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class IgnoreMemberBindingAttribute : Attribute { }
}
