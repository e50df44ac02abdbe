namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// The rule failures found by <see cref="FormInstance.Validate"/>.
	/// </summary>
	public sealed class FormInstanceValidationResult
	{
		internal FormInstanceValidationResult(FormInstanceValidationErrorCollection errors)
		{
			Errors = errors;
		}

		public FormInstanceValidationErrorCollection Errors { get; }

		public bool HasErrors => Errors.Count > 0;
	}
}
