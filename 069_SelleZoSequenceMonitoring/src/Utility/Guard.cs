/*
 * Argument checks that throw through ThrowUtil: ArgumentNullException for null, and
 * ArgumentException with a resource message for an empty string. Whitespace-only strings pass.
 */
using System;

namespace SelleZo.Sequence.Monitoring.Utility
{
	internal class Guard
	{
		internal static void ArgumentNotNull( string paramName, object paramValue )
		{
			if( paramValue == null )
			{
				throw ThrowUtil.ArgumentNullException( paramName );
			}
		}

		internal static void ArgumentNotNullOrEmpty( string paramName, string paramValue )
		{
			if( paramValue == null )
			{
				throw ThrowUtil.ArgumentNullException( paramName );
			}

			if( paramValue.Length == 0 )
			{
				throw ThrowUtil.ArgumentException( Rs.ExCommonArgumentMustNotBeEmpty, paramName );
			}

		}
	}
}
