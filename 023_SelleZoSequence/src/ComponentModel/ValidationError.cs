using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// One result of a validation: its text and level, the rule that raised it, the source
	/// (element path) being validated and the value found wrong.
	/// </summary>
	[Serializable]
	public sealed class ValidationError
	{
		[NonSerialized] private object rule;

		public ValidationError(string errorText, ValidationErrorLevel level, object rule, string source, object value)
		{
			ErrorText = errorText;
			Level = level;
			this.rule = rule;
			Source = source;
			Value = value;
		}

		public string ErrorText { get; }

		public ValidationErrorLevel Level { get; }

		public object Rule
		{
			get { return rule; }
		}

		public string Source { get; }

		public object Value { get; }

		public override string ToString()
		{
			return String.IsNullOrEmpty(Source) ? ErrorText : Source + ": " + ErrorText;
		}
	}
}
