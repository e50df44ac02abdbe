/*
 * Wraps a named System.Runtime.Caching.MemoryCache so values are stored, read and taken out by
 * string key, with adding and taking out serialized per key through the nested KeyedLock. Add and
 * GetAndRemove first check Contains without locking, then lock only that key, so different keys do
 * not block each other. The lock table is static, so one key string shares a single lock across
 * every cache instance in the process. Disposing through IDisposable releases the underlying
 * MemoryCache; finalization alone does not.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.Caching;
    using System.Threading;
    using SelleZo.Sequence.Diagnostics;

    /// <summary>
    /// Cache for messages that are not in a [transaction] scope.
    /// </summary>
    public class BrokeredMessageMemoryCache : IBrokeredMessageMemoryCache
    {
        /// <summary>
        /// Owned by this instance and disposed only on an explicit Dispose.
        /// </summary>
        private readonly MemoryCache memoryCache;

        /// <summary>
        /// The name also appears in the verbose trace messages.
        /// </summary>
        public BrokeredMessageMemoryCache(string name)
        {
            this.memoryCache = new MemoryCache(name);
        }

        public bool Add<T>(string key, T value, CacheItemPolicy memoryCacheItemPolicy)
        {
            bool entryAdded = false;
            // shortcut to avoid acquiring keyed lock
            if (!this.memoryCache.Contains(key))
            {
                // Under the key's lock, MemoryCache.Add returns false if the key appeared
                // meanwhile, so when two callers race on one key only the first value is stored
                // and only its caller gets true.
                using (KeyedLock.AcquireLock(key))
                {
                    entryAdded = this.memoryCache.Add(key, value, memoryCacheItemPolicy);

                    if (DiagnosticUtility.Host.ShouldTraceVerbose)
                    {
                        if (entryAdded)
                            DiagnosticUtility.Host.TraceVerbose("Memory cache '" + this.memoryCache.Name + "':: Action: EntryAdded, Key: '" + key + "'.");
                        else
                            DiagnosticUtility.Host.TraceVerbose("Memory cache '" + this.memoryCache.Name + "':: Action: EntryNotAdded, Key: '" + key + "'.");
                    }
                }
            }

            // False both when the key existed before locking and when Add declined it.
            return entryAdded;
        }

        public T Get<T>(string key)
        {
            object value = null;
            // Read without the keyed lock; a missing key leaves value null before the cast.
            if (this.memoryCache.Contains(key))
            {
                value = this.memoryCache.Get(key);
            }

            // (T)null gives null for reference and nullable types; for a non-nullable value type
            // the cast throws.
            return (T)value;
        }

        public T GetAndRemove<T>(string key)
        {
            object value = null;
            if (this.memoryCache.Contains(key))
            {
                using (KeyedLock.AcquireLock(key))
                {
                    // Checked again under the lock because another GetAndRemove may have taken the
                    // entry in between; of two callers on one key, one gets the value and the
                    // other gets null.
                    if (this.memoryCache.Contains(key))
                    {
                        value = this.memoryCache.Get(key);
                        this.Remove(key);
                    }
                }
            }

            return (T)value;
        }

        public void Remove(string key)
        {
            this.memoryCache.Remove(key);
        }

        #region IDisposable

        private bool disposed;

        /// <summary>
        /// Calls Dispose(false), which only sets the flag and leaves the MemoryCache untouched.
        /// </summary>
        ~BrokeredMessageMemoryCache()
        {
            this.Dispose(false);
        }

        void IDisposable.Dispose()
        {
            // Take this object off of the finalization queue and prevent finalization code for this object from executing a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call does nothing once disposed is set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.memoryCache.Dispose();
                }

                // Indicate that this has been disposed.
                this.disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Per-key mutex whose counter counts holders and waiters; the last one to release removes
        /// the entry from the static table.
        /// </summary>
        private class KeyedLock : IDisposable
        {
            private static readonly ConcurrentDictionary<string, KeyedLock> lockTable = new ConcurrentDictionary<string, KeyedLock>();

            private readonly string key;
            private readonly object lockObject = new object();
            private int counter;

            private KeyedLock(string key)
            {
                this.key = key;
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);

                try
                {
                    // The key-value pair overload removes the entry only if it still maps to this
                    // very instance, so a newer lock for the same key stays.
                    if (Interlocked.Decrement(ref this.counter) <= 0)
                    {
                        ((ICollection<KeyValuePair<string, KeyedLock>>)lockTable).Remove(new KeyValuePair<string, KeyedLock>(this.key, this));
                    }
                }
                finally
                {
                    // Released in finally so the monitor is freed even if the removal throws.
                    System.Threading.Monitor.Exit(this.lockObject);
                }
            }

            internal static IDisposable AcquireLock(string key)
            {
                while (true)
                {
                    // Example: if thread A releases and removes the entry while thread B waits in
                    // Enter on that object, B wakes holding a lock no longer in the table, fails
                    // the check below, releases it and loops.
                    KeyedLock keyedLock = lockTable.GetOrAdd(key, KeyedLockFactory);
                    keyedLock.Enter();
                    KeyedLock current;
                    if (lockTable.TryGetValue(key, out current) && ReferenceEquals(current, keyedLock))
                    {
                        return keyedLock;
                    }

                    // The entry was dropped from the table while waiting; release it and retry.
                    keyedLock.Dispose();
                }
            }

            private void Enter()
            {
                // Raised before blocking, so a holder's Dispose sees the waiter and keeps the
                // entry.
                Interlocked.Increment(ref this.counter);

                System.Threading.Monitor.Enter(this.lockObject);
            }

            private static KeyedLock KeyedLockFactory(string key)
            {
                return new KeyedLock(key);
            }
        }
    }
}
