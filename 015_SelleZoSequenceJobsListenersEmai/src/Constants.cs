/*
 * Holds the fixed GUID that identifies the email listener job handler.
 */
using System;

namespace SelleZo.Sequence.Jobs.Listeners.Email
{
	internal static class Constants
	{
		internal static readonly Guid EmailListenerJobHandlerId = new Guid("810F106F-DAD0-49C9-B33C-92880D798369");
	}
}
