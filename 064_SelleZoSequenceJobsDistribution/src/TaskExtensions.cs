/*
 * Waits on tasks while swallowing cancellation, disposal and task failure, so callers get false or
 * a plain return instead of an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
	static class TaskExtensions
	{
		/// <summary>
		/// False covers a timeout, a canceled token, and a faulted or canceled task alike. True
		/// means the task completed successfully within the timeout.
		/// </summary>
		public static bool SafeWait(this Task task, int millisecondsTimeout, CancellationToken cancellationToken)
		{
			try
			{
				return task.Wait(millisecondsTimeout, cancellationToken);
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }

			return false;
		}

		public static bool SafeWait(this Task task, int millisecondsTimeout)
		{
			try
			{
				return task.Wait(millisecondsTimeout);
			}
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }

			return false;
		}

		public static bool SafeWait(this Task task, TimeSpan timeout)
		{
			try
			{
				return task.Wait(timeout);
			}
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }

			return false;
		}

		public static void SafeWait(this Task task)
		{
			try
			{
				task.Wait();
			}
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }
		}

		public static void SafeWait(this Task task, CancellationToken cancellationToken)
		{
			try
			{
				task.Wait(cancellationToken);
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }
		}

		public static async Task SafeWaitAsync(this Task task)
		{
			try
			{
				// Await rethrows the task's own exception rather than an AggregateException. A
				// fault of another type escapes this method, while a canceled task is caught as
				// OperationCanceledException.
				await task;
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }
		}

		public static async Task SafeWaitAsync(this Task task, CancellationToken cancellationToken)
		{
			try
			{
				// Blocks a pool thread on the wait so the caller can await it. The token ends the
				// wait early, and a fault arrives wrapped in AggregateException; both are
				// swallowed.
				await Task.Run(() => task.Wait(cancellationToken), cancellationToken);
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (AggregateException) { }
		}
	}
}
