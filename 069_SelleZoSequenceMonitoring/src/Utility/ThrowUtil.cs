using System;

namespace SelleZo.Sequence.Monitoring.Utility
{
	/// <summary>
	/// A class that provides all the shortcut methods for throwing
	/// various exceptions throughout the Monitoring assembly.
	/// </summary>
	internal static class ThrowUtil
	{
		/// <summary>
		/// These methods return the exception instead of throwing it, so callers write "throw
		/// ThrowUtil..." and the compiler sees the throw.
		/// </summary>
		internal static Exception ArgumentNullException( string paramName )
		{
			return new ArgumentNullException( paramName );
		}

		internal static Exception ArgumentException( string message, string paramName )
		{
			return new ArgumentException( message, paramName );
		}

		internal static Exception OperationOnReadOnlyItem()
		{
			return new InvalidOperationException( Rs.ExCommonOperationOnReadOnlyItem );
		}

		/// <summary>
		/// Formats the name into the resource message and raises a plain Exception, not an
		/// ArgumentException.
		/// </summary>
		internal static Exception DashboardFilterNameAlreadyExists( string name )
		{
			return new Exception( String.Format( Rs.ExDashboardFilterNameAlreadyExists, name ) );
		}

	}
}
