using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Hides a property or field from the expression tree the designer shows.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ExpressionTreeHiddenAttribute : Attribute
	{
	}
}
