/*
 * Runs a delegate under a read, write or upgradeable read lock of a ReaderWriterLockSlim. A
 * disposed lock turns into a skipped acquire or release instead of an exception.
 */
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution
{
	static class ReaderWriterLockExtensions
	{
		/// <summary>
		/// The lambda selects an Enter or Exit method as a delegate bound to the lock, and that
		/// delegate is then called. True means it ran; false means the lock was disposed.
		/// </summary>
		static bool Safe(this ReaderWriterLockSlim locker, Func<ReaderWriterLockSlim, Action> action)
		{
			try
			{
				action(locker)();
				return true;
			}
			catch (ObjectDisposedException) { }

			return false;
		}

		public static T Read<T>(this ReaderWriterLockSlim locker, Func<T> func)
		{
			// If the lock is already disposed, acquired is false and func still runs, holding no
			// lock. The exit is skipped in that case. Any other exception from Enter propagates
			// before func runs, and the same pattern applies to every overload below.
			bool acquired = locker.Safe((l) => l.EnterReadLock);

			try
			{
				return func();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitReadLock);
				}
			}
		}

		public static void Read(this ReaderWriterLockSlim locker, Action action)
		{
			bool acquired = locker.Safe((l) => l.EnterReadLock);

			try
			{
				action();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitReadLock);
				}
			}
		}

		public static void Write(this ReaderWriterLockSlim locker, Action action)
		{
			bool acquired = locker.Safe((l) => l.EnterWriteLock);

			try
			{
				action();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitWriteLock);
				}
			}
		}

		public static T Write<T>(this ReaderWriterLockSlim locker, Func<T> func)
		{
			bool acquired = locker.Safe((l) => l.EnterWriteLock);

			try
			{
				return func();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitWriteLock);
				}
			}
		}

		public static T ReadUpgradable<T>(this ReaderWriterLockSlim locker, Func<T> func)
		{
			bool acquired = locker.Safe((l) => l.EnterUpgradeableReadLock);

			try
			{
				return func();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitUpgradeableReadLock);
				}
			}
		}

		public static void ReadUpgradable(this ReaderWriterLockSlim locker, Action action)
		{
			bool acquired = locker.Safe((l) => l.EnterUpgradeableReadLock);

			try
			{
				action();
			}
			finally
			{
				if (acquired)
				{
					locker.Safe((l) => l.ExitUpgradeableReadLock);
				}
			}
		}
	}
}
