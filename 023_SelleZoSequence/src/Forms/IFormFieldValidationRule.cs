/*
 * A single validation check: Validate tests an input, and Message holds the text for a failed
 * check.
 */
namespace SelleZo.Sequence.Forms
{
    public interface IFormFieldValidationRule
	{
		string Message { get; }

		bool Validate(object input);
	}
}
