namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Provides a set of methods for validation operations.
	/// </summary>
	public interface IValidationRule
	{
		/// <summary>
		/// Validates a single member value in the given context; results are expected to be
		/// reported through the context.
		/// </summary>
		void Validate(object instance, string memberName, object value, ValidationContext context);
	}
}
