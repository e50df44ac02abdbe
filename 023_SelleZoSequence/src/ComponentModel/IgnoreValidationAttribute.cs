using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Marks a member that the validator skips (<see cref="Validator.CanValidateMember"/>): neither its
	/// rules nor, recursively, its value are validated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public sealed class IgnoreValidationAttribute : Attribute
	{
	}
}
