/*
 * Wraps wait, set and reset calls on wait handles so that a handle closed or disposed by another
 * thread gives false instead of an exception.
 */
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution
{
	static class EventWaitHandleExtensions
	{
		/// <summary>
		/// Checks IsClosed first to skip calling into a closed handle. It still catches
		/// ObjectDisposedException for a handle disposed between the check and the call. In both
		/// cases the result is false, the same value a timed-out wait returns.
		/// </summary>
		static bool SafeDo<TWaitHandle>(TWaitHandle handle, Func<TWaitHandle, bool> func) where TWaitHandle : WaitHandle
		{
			if (handle.SafeWaitHandle.IsClosed)
				return false;

			try
			{
				return func(handle);
			}
			catch (ObjectDisposedException) { }

			return false;
		}

		public static bool SafeWaitOne(this WaitHandle handle, int millisecondsTimeout, bool exitContext) => SafeDo(handle, (h) => h.WaitOne(millisecondsTimeout, exitContext));

		public static bool SafeWaitOne(this WaitHandle handle, TimeSpan timeout) => SafeDo(handle, (h) => h.WaitOne(timeout));

		public static bool SafeWaitOne(this WaitHandle handle, int millisecondsTimeout) => SafeDo(handle, (h) => h.WaitOne(millisecondsTimeout));

		public static bool SafeWaitOne(this WaitHandle handle, TimeSpan timeout, bool exitContext) => SafeDo(handle, (h) => h.WaitOne(timeout, exitContext));

		public static bool SafeWaitOne(this WaitHandle handle) => SafeDo(handle, (h) => h.WaitOne());

		public static bool SafeSet(this EventWaitHandle handle) => SafeDo(handle, (h) => h.Set());

		public static bool SafeReset(this EventWaitHandle handle) => SafeDo(handle, (h) => h.Reset());

	}
}
