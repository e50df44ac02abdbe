/*
 * Builds exceptions for callers to throw, so their construction stays in one place; the methods
 * return the exception rather than throwing it.
 */
using System;

namespace SelleZo.Sequence.Web.Utility
{
	internal static class ThrowUtil
	{
		internal static Exception ArgumentException(string message)
		{
			return new ArgumentException(message);
		}

		internal static Exception ArgumentException(string message, string paramName)
		{
			return new ArgumentException(message, paramName);
		}

		internal static Exception ArgumentNullException(string paramName)
		{
			return new ArgumentNullException(paramName);
		}

		internal static Exception HttpContextRequired()
		{
			// Messages come from the Rs resource class, so their wording is resolved there.
			return new InvalidOperationException(SelleZo.Sequence.Web.Rs.ExHttpContextRequired);
		}

        internal static InvalidOperationException InvalidXsrfToken()
        {
            return new InvalidOperationException(SelleZo.Sequence.Web.Rs.ExXsrfProtection);
        }
	}
}
