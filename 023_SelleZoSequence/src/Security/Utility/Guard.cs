using System;

namespace SelleZo.Sequence.Security.Utility
{
	internal static class Guard
	{
		internal static void ArgumentNotNull(string argumentName, object value)
		{
			if (value == null)
				throw new ArgumentNullException(argumentName);
		}
	}
}
