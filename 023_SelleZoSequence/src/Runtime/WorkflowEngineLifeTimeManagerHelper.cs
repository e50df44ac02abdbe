/*
 * Tracks outstanding work on an engine and lets Stop or Dispose wait until that work drains.
 * Callers bracket each unit of work with IncrementBusyCount and DecrementBusyCount; Start opens
 * the engine, Stop and Dispose move it through Stopping to Stopped. Counter and state changes take
 * the shared syncRoot lock, while waiting happens outside it on a WaitHandleHelper that its last
 * holder disposes.
 */
using System;
using System.Threading;

using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	internal sealed class WorkflowEngineLifeTimeManagerHelper
	{
		internal WorkflowEngineLifeTimeManagerHelper(Object syncRoot)
		{
			this.syncRoot = syncRoot;
			this.state = WorkflowEngineLifetimeState.Initialized;
		}

		internal WorkflowEngineLifetimeState State
		{
			get { return this.state; }
		}

		/// <summary>
		/// Refuses new work once disposed or Stopped; during Stopping it still counts, which keeps
		/// a waiting stop blocked longer.
		/// </summary>
		public void IncrementBusyCount()
		{
			lock (this.syncRoot)
			{
				this.ThrowIfStopped();
				++this.busyCount;
			}
		}

		public void DecrementBusyCount()
		{
			WaitHandleHelper waitHandle = null;

			lock (this.syncRoot)
			{
				if (this.busyCount <= 0)
					throw ThrowUtil.UnexpectedCallToDecrementBusyCount();

				--this.busyCount;

				// Only the decrement that reaches zero wakes a waiting Stop or Dispose; e.g. with
				// a count of 2, the first decrement leaves 1 and signals nothing.
				if (this.busyCount == 0 && this.waitHandle != null)
				{
					waitHandle = this.waitHandle;
					// Spaces out the allocation/deallocation churn
					Interlocked.Increment(ref this.waitHandleCount);
				}
			}

			if (waitHandle != null)
			{
				// Can't hold our lock while calling WaitHandle.Set()
				waitHandle.Set();
				// Whichever holder drops waitHandleCount to zero disposes the helper and clears
				// the field, so the next stop creates a fresh one.
				if (Interlocked.Decrement(ref this.waitHandleCount) == 0)
				{
					waitHandle.Dispose();
					this.waitHandle = null;
				}
			}
		}

		public void Start()
		{
			lock (this.syncRoot)
			{
				this.ThrowIfDisposed();
				this.state = WorkflowEngineLifetimeState.Opened;
			}
		}

		public WorkflowEngineLifeTimeManagerWaitResult Stop(TimeSpan timeout)
		{
			lock (this.syncRoot)
			{
				this.ThrowIfNotOpened();
				this.state = WorkflowEngineLifetimeState.Stopping;
			}

			WorkflowEngineLifeTimeManagerWaitResult result = this.StopOrDispose(timeout, false);
			// On timeout the state goes back to Opened, so Stop can be called again later.
			if (result == WorkflowEngineLifeTimeManagerWaitResult.Expired)
			{
				this.state = WorkflowEngineLifetimeState.Opened;

				return result;
			}

			this.state = WorkflowEngineLifetimeState.Stopped;

			return result;
		}

		public void Dispose()
		{
			lock (this.syncRoot)
			{
				if (this.state == WorkflowEngineLifetimeState.Stopped || this.disposed)
					return;

				this.disposed = true;
				this.state = WorkflowEngineLifetimeState.Stopping;
			}

            // Waits at most one second with aborting set, then marks the engine Stopped whatever
            // the wait result.
            this.StopOrDispose(TimeSpan.FromSeconds(1), true);
			this.state = WorkflowEngineLifetimeState.Stopped;
		}

		private WorkflowEngineLifeTimeManagerWaitResult StopOrDispose(TimeSpan timeout, Boolean disposing)
		{
			WaitHandleHelper waitHandle = null;
			WorkflowEngineLifeTimeManagerWaitResult result = WorkflowEngineLifeTimeManagerWaitResult.Succeeded;

			lock (this.syncRoot)
			{
				if (this.busyCount > 0)
				{
					if (this.waitHandle != null)
					{
						// A plain Stop that finds a handle while disposal is under way returns
						// Disposed at once instead of joining that wait.
						if (!disposing && this.disposed)
							return WorkflowEngineLifeTimeManagerWaitResult.Disposed;

						waitHandle = this.waitHandle;
					}
					else
					{
						waitHandle = new WaitHandleHelper(this.syncRoot);
						this.waitHandle = waitHandle;
					}

					// Registers this caller as a holder of the helper; the matching decrement
					// after the wait decides who disposes it.
					Interlocked.Increment(ref this.waitHandleCount);
				}
			}

			// We don't want to allocate for the 99% case, so we do our waiting outside the lock
			// in a closure-able helper class
			if (waitHandle != null)
			{
				result = waitHandle.Wait(timeout, disposing);
				if (Interlocked.Decrement(ref this.waitHandleCount) == 0)
				{
					waitHandle.Dispose();
					this.waitHandle = null;
				}
			}

			return result;
		}

		private void ThrowIfNotOpened()
		{
			if (!this.disposed && this.state != WorkflowEngineLifetimeState.Opened)
			{
				throw new ObjectDisposedException(this.GetType().ToString());
			}
		}

		private void ThrowIfStopped()
		{
			if (this.disposed || this.state == WorkflowEngineLifetimeState.Stopped)
			{
				throw new ObjectDisposedException(this.GetType().ToString());
			}
		}

		private void ThrowIfDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(this.GetType().ToString());
			}
		}

		private class WaitHandleHelper : IDisposable
		{
			internal WaitHandleHelper(Object syncRoot)
			{
				this.syncRoot = syncRoot;
				this.waitHandle = new ManualResetEvent(false);
			}

			public void Dispose()
			{
				lock (this.syncRoot)
				{
					if (!this.closed)
					{
						this.closed = true;

						this.waitHandle.Close();
					}
				}
			}

			internal void Set()
			{
				lock (this.syncRoot)
				{
					if (!this.closed)
					{
						this.waitHandle.Set();
					}
				}
			}

			/// <summary>
			/// Returns Disposed if the helper is already closed and Expired for a negative timeout,
			/// without waiting.
			/// </summary>
			internal WorkflowEngineLifeTimeManagerWaitResult Wait(TimeSpan timeout, Boolean aborting)
			{
				if (this.closed)
					return WorkflowEngineLifeTimeManagerWaitResult.Disposed;

				if (timeout < TimeSpan.Zero)
					return WorkflowEngineLifeTimeManagerWaitResult.Expired;

				// Presetting Disposed makes an aborting wait report Disposed whether or not the
				// event fires.
				if (aborting)
					this.result = WorkflowEngineLifeTimeManagerWaitResult.Disposed;

				Boolean signaled = WaitOne(this.waitHandle, timeout, false);

				lock (this.syncRoot)
				{
					// The result is written only while still Waiting, so a value set earlier, by
					// an aborting caller or a previous waiter, is kept and returned to every
					// waiter.
					if (this.result == WorkflowEngineLifeTimeManagerWaitResult.Waiting)
						this.result = signaled ? WorkflowEngineLifeTimeManagerWaitResult.Succeeded : WorkflowEngineLifeTimeManagerWaitResult.Expired;
				}

				lock (this.syncRoot)
				{
					// Setting the event again after any outcome, including a timeout, releases
					// every other caller blocked on this helper.
					if (!this.closed)
					{
						this.waitHandle.Set();
					}
				}

				return this.result;
			}

			// Treats TimeSpan.MaxValue as an infinite wait.
			private static Boolean WaitOne(WaitHandle waitHandle, TimeSpan timeout, Boolean exitSync)
			{
				// WaitOne with a TimeSpan throws ArgumentOutOfRangeException above Int32.MaxValue
				// milliseconds, so MaxValue goes to the untimed overload.
				if (timeout == TimeSpan.MaxValue)
				{
					waitHandle.WaitOne();
					return true;
				}
				else
				{
					return waitHandle.WaitOne(timeout, exitSync);
				}
			}

			private Object syncRoot;
			private ManualResetEvent waitHandle;
			private Boolean closed;
			private WorkflowEngineLifeTimeManagerWaitResult result;
		}

		private int busyCount;
		private Object syncRoot;
		private WaitHandleHelper waitHandle;
		private int waitHandleCount;
		private bool disposed;
        private WorkflowEngineLifetimeState state;
	}
}
