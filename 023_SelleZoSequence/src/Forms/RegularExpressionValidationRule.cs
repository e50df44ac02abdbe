/*
 * Validation rule that passes null, non-string and empty input, and otherwise requires
 * RegularExpression to match somewhere in the text.
 */
using System;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	[Serializable]
	public sealed class RegularExpressionValidationRule : FormFieldValidationRule
	{
		public string RegularExpression
		{
			get { return this.Get<string>("RegularExpression"); }
			set { this.Set<string>("RegularExpression", value); }
		}

		public override bool Validate(object input)
		{
			String text = input as string;
			if (!String.IsNullOrEmpty(text))
			{
				// The pattern is unanchored, so \d accepts a1.
				Regex regularExpression = new Regex(RegularExpression);
				return regularExpression.IsMatch(text);
			}
			return true;
		}
	}
}
