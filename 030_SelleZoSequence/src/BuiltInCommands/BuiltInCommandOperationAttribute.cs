using System;

namespace SelleZo.Sequence.BuiltInCommands
{
	/// <summary>
	/// Marks a public method of a <see cref="BuiltInCommandServiceAttribute"/> class as a built-in
	/// command; its name, category and description come from its DisplayName, Category and
	/// Description attributes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class BuiltInCommandOperationAttribute : Attribute
	{
	}
}
