/*
 * An attribute for properties and fields that carries an SqExpressionFormat. The parameterless
 * constructor leaves Format at the enum default, and Format stays settable afterward.
 */
using System;

namespace SelleZo.Sequence.Expressions
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class SqExpressionAttribute : Attribute
	{
		private SqExpressionFormat format;
		public SqExpressionAttribute(): base(){}
		public SqExpressionAttribute(SqExpressionFormat format)
			: base()
		{
			this.format = format;
		}
		public SqExpressionFormat Format
		{
			get{ return this.format; }
			set{ this.format = value; }
		}
	}
}
