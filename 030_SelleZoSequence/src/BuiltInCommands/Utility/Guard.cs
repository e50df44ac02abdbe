using System;

namespace SelleZo.Sequence.BuiltInCommands.Utility
{
	/// <summary>
	/// Argument checks of the built-in commands.
	/// </summary>
	internal static class Guard
	{
		internal static void ArgumentNotNull(string argumentName, object argumentValue)
		{
			if (argumentValue == null)
				throw new ArgumentNullException(argumentName);
		}
	}
}
