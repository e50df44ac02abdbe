/*
 * Throws on bad arguments with the parameter's name: null gives an ArgumentNullException, while an
 * empty string or Guid.Empty gives an ArgumentException with the shared resource message.
 */
using System;

namespace SelleZo.Sequence.Web.Services.Utility
{
	/// <summary>
	/// Argument checks of the web services assembly.
	/// </summary>
	internal static class WsGuard
	{
		internal static void ArgumentNotNull(string paramName, object paramValue)
		{
			if (paramValue == null)
				throw new ArgumentNullException(paramName);
		}

		internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
		{
			// Null is checked first, so Length below never sees a null string.
			if (paramValue == null)
				throw new ArgumentNullException(paramName);
			if (paramValue.Length == 0)
				throw new ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
		}

		internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
		{
			if (paramValue == Guid.Empty)
				throw new ArgumentException(Rs.ExCommonArgumentMustNotBeEmpty, paramName);
		}
	}
}
