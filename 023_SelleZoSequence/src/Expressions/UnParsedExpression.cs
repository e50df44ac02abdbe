/*
 * Holds an expression as its raw text plus a format. Its expression string is that text appended
 * unchanged, and the format it reports is the stored ExpressionFormat.
 */
using System;
using System.Text;

namespace SelleZo.Sequence.Expressions
{
	/// <summary>
	/// An expression kept as its text and format, parsed when first used.
	/// </summary>
	[Serializable]
	public sealed class UnParsedExpression : SqExpression
	{
		public UnParsedExpression()
		{
		}

		internal UnParsedExpression(string text, SqExpressionFormat format)
		{
			Text = text;
			ExpressionFormat = format;
		}

		public string Text
		{
			get { return Get<string>("Text"); }
			set { Set("Text", value); }
		}

		public SqExpressionFormat ExpressionFormat
		{
			// Stored under the key "Format", not the property's name; the Format override below
			// reads this same value.
			get { return Get<SqExpressionFormat>("Format"); }
			set { Set("Format", value); }
		}

		protected internal override SqExpressionFormat Format
		{
			get { return ExpressionFormat; }
		}

		protected internal override void BuildExpressionString(StringBuilder sb)
		{
			sb.Append(Text);
		}
	}
}
