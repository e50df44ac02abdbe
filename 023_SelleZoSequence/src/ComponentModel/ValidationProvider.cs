using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Supplies the validator for an object; a type names its provider with
	/// <see cref="ValidationProviderAttribute"/>.
	/// </summary>
	public abstract class ValidationProvider
	{
		public abstract Validator GetValidator(object instance, IServiceProvider serviceProvider);
	}
}
