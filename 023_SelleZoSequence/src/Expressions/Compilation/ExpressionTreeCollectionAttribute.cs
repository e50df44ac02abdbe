using System;

namespace SelleZo.Sequence.Expressions.Compilation
{
	/// <summary>
	/// Names the element of a collection property in the expression tree the designer shows
	/// (the e-mail view's "Header" and "Attachment"); without it the element's type name is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ExpressionTreeCollectionAttribute : Attribute
	{
		public ExpressionTreeCollectionAttribute(string itemName)
		{
			this.ItemName = itemName;
		}

		public string ItemName { get; private set; }
	}
}
