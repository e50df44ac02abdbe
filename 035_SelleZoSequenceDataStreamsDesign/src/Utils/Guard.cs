using System;

namespace SelleZo.Sequence.Security.Utility
{
	/// <summary>
	/// This part's own copy of the core's internal argument guard (SelleZo.Sequence.Security.Utility.Guard, internal to
	/// SelleZo.Sequence), which the designer's bindings and filter editors call under the same name.
	/// </summary>
	internal static class Guard
	{
		internal static void ArgumentNotNull(string argumentName, object value)
		{
			if (value == null)
				throw new ArgumentNullException(argumentName);
		}
	}
}
