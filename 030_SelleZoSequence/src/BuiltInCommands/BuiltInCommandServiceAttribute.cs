using System;

namespace SelleZo.Sequence.BuiltInCommands
{
	/// <summary>
	/// Marks a class whose <see cref="BuiltInCommandOperationAttribute"/> methods the
	/// <see cref="BuiltInCommandService"/> offers as built-in commands.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BuiltInCommandServiceAttribute : Attribute
	{
	}
}
