/*
 * Wraps a named MemoryCache so each key's value is built once and the entry is tied to the data
 * sources it depends on. GetOrAdd reads the cache, then takes a per-key lock from KeyedLock, reads
 * again, runs the factory and stores the value under a CacheItemPolicy built from the entry
 * policy. After a successful store, each EntityChangeMonitor from that policy is handed to the
 * EntityChangeMonitorManager shared by its data source monitor id. A manager registers one change
 * callback with the data source; when that callback fires it disposes itself and every monitor it
 * holds, and it removes itself from this cache's manager table through a callback.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;

namespace SelleZo.Sequence.Data.Caching
{
    /// <summary>
    /// Enumerating yields the inner MemoryCache's own entries, and disposing disposes the inner
    /// cache.
    /// </summary>
    internal sealed class EntityMemoryCache : IEntityMemoryCache, IEnumerable
    {

        private readonly MemoryCache memoryCache;
        /// <summary>
        /// Keyed by IDataSourceCacheMonitor.Id, so all entries depending on one data source share
        /// one manager and one registered change callback.
        /// </summary>
        private readonly ConcurrentDictionary<string, EntityChangeMonitorManager> changeMonitorManagers = new ConcurrentDictionary<string, EntityChangeMonitorManager>();
        /// <summary>
        /// Set by Dispose(bool), so a second disposal does nothing.
        /// </summary>
        private bool disposed;

        internal EntityMemoryCache(string name)
        {
            // A null configuration gives the MemoryCache its default settings.
            this.memoryCache = new MemoryCache(name, null);
        }

        /// <summary>
        /// Passes false so the finalizer thread never touches the managed MemoryCache.
        /// </summary>
        ~EntityMemoryCache()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// A null read counts as a miss, so the factory runs only when no entry is found both
        /// before and after taking the key's lock.
        /// </summary>
        public T GetOrAdd<T>(string key, Func<T> valueFactory, EntityMemoryCacheEntryPolicy policy)
        {
            // The first read takes no lock, so hits pay no locking cost.
            Object cachedValue = this.memoryCache.Get(key);

            if (cachedValue == null)
            {
                // The lock table is static, so the same key string is serialized across every
                // EntityMemoryCache instance, while different keys run their factories
                // concurrently.
                using (KeyedLock.AcquireLock(key))
                {
                    // Read again because another thread may have stored the entry while this one
                    // waited for the lock.
                    cachedValue = this.memoryCache.Get(key);

                    if (cachedValue == null)
                    {
                        T value = valueFactory();
                        CacheItemPolicy memoryCachePolicy = ConvertToMemoryCacheItemPolicy(policy);

                        // AddOrGetExisting returns null when it stored this value; otherwise it
                        // returns the entry already present, which is used instead.
                        cachedValue = this.memoryCache.AddOrGetExisting(key, value, memoryCachePolicy);
                        if (cachedValue == null)
                        {
                            if (DiagnosticUtility.Host.ShouldTraceVerbose)
                            {
                                DiagnosticUtility.Host.TraceVerbose(String.Format("Memory cache '{0}':: Action: EntryAdded, Key: '{1}'.",
                                    this.memoryCache.Name,
                                    key));
                            }

                            // Runs only when this call's value was stored, so monitors are handed
                            // to managers only for an entry that is actually in the cache.
                            ActivateChangeMonitors(memoryCachePolicy);

                            cachedValue = value;
                        }
                    }
                }
            }

            // If the key holds a value of another type, this cast throws InvalidCastException.
            return (T)cachedValue;
        }

        public void Remove(string key)
        {
            this.memoryCache.Remove(key);
        }

        /// <summary>
        /// A nonzero sliding expiration wins and no absolute expiration is set. For example,
        /// sliding zero and a relative time of five minutes gives an absolute expiration five
        /// minutes after this conversion runs.
        /// </summary>
        private CacheItemPolicy ConvertToMemoryCacheItemPolicy(EntityMemoryCacheEntryPolicy policy)
        {
            CacheItemPolicy memoryCacheItemPolicy = new CacheItemPolicy();

            if (policy.SlidingExpiration != TimeSpan.Zero)
            {
                memoryCacheItemPolicy.SlidingExpiration = policy.SlidingExpiration;
            }
            else
            {
                memoryCacheItemPolicy.AbsoluteExpiration = DateTimeOffset.UtcNow.Add(policy.AbsoluteExpirationRelativeToNow);
            }

            foreach (EntityQuery dependency in policy.Dependencies)
            {
                // Dependencies whose underlying source is not an ICachableDataSourceDefinition add
                // no monitor, so changes to them never reach this entry.
                ICachableDataSourceDefinition dataSourceDefinition = dependency.DataSource.UnderlinedDataSource as ICachableDataSourceDefinition;
                if (dataSourceDefinition != null)
                {
                    // The monitor keeps the cache monitor only until it is activated.
                    memoryCacheItemPolicy.ChangeMonitors.Add(new EntityChangeMonitor(dataSourceDefinition.CacheMonitor));
                }
            }

            if (DiagnosticUtility.Host.ShouldTraceVerbose)
            {
                // Attached only when verbose tracing is on at conversion time; the callback checks
                // again because tracing may be turned off later.
                memoryCacheItemPolicy.RemovedCallback = TraceCacheEntryRemovedCallback;
            }

            return memoryCacheItemPolicy;
        }

        private void ActivateChangeMonitors(CacheItemPolicy memoryCacheItemPolicy)
        {
            // Every monitor in this policy was added by ConvertToMemoryCacheItemPolicy, which adds
            // only EntityChangeMonitor instances.
            foreach (EntityChangeMonitor changeMonitor in memoryCacheItemPolicy.ChangeMonitors)
            {
                IDataSourceCacheMonitor dataSourceCacheMonitor = changeMonitor.CacheMonitor;

                if (dataSourceCacheMonitor != null)
                {
                    // Under contention the factory may run more than once, but the dictionary
                    // keeps just one manager, so the trace can report a manager that is never
                    // stored.
                    EntityChangeMonitorManager changeMonitorManager = this.changeMonitorManagers.GetOrAdd(dataSourceCacheMonitor.Id, id =>
                    {
                        IDataSourceCacheMonitor cacheMonitor = dataSourceCacheMonitor;

                        if (DiagnosticUtility.Host.ShouldTraceVerbose)
                        {
                            DiagnosticUtility.Host.TraceVerbose(String.Format("Memory cache '{0}':: Action: EntityChangeMonitorManagerCreated, Id: '{1}'.",
                                this.memoryCache.Name,
                                id));
                        }

                        return new EntityChangeMonitorManager(cacheMonitor, EntityChangeMonitorManagerRemoveCallback);
                    });

                    // The first call registers the data source change callback; if the source does
                    // not support change callbacks, the manager disposes itself here and
                    // ActivateMonitor then disposes the monitor.
                    changeMonitorManager.EnsureInitialized();
                    changeMonitorManager.ActivateMonitor(changeMonitor);
                }
                else
                {
                    // With no data source monitor, the monitor is activated with no dispose
                    // callback and is never tracked by a manager.
                    changeMonitor.Activate(null);
                }
            }
        }

        /// <summary>
        /// Called from the manager's Dispose so that the next entry for the same id gets a fresh
        /// manager with a new registration.
        /// </summary>
        private void EntityChangeMonitorManagerRemoveCallback(EntityChangeMonitorManager changeMonitorManager)
        {
            EntityChangeMonitorManager removedEntityChangeMonitorManager;
            this.changeMonitorManagers.TryRemove(changeMonitorManager.Id, out removedEntityChangeMonitorManager);

            if (DiagnosticUtility.Host.ShouldTraceVerbose)
            {
                DiagnosticUtility.Host.TraceVerbose(String.Format("Memory cache '{0}':: Action: EntityChangeMonitorManagerRemoved, Id: '{1}'.",
                    this.memoryCache.Name,
                    changeMonitorManager.Id));
            }
        }

        /// <summary>
        /// Runs as the entry's RemovedCallback, reporting why and which key left the cache.
        /// </summary>
        private void TraceCacheEntryRemovedCallback(CacheEntryRemovedArguments arguments)
        {
            if (DiagnosticUtility.Host.ShouldTraceVerbose)
            {
                DiagnosticUtility.Host.TraceVerbose(String.Format("Memory cache '{0}':: Action: EntryRemoved, RemovedReason: '{1}', Key '{2}'.",
                    this.memoryCache.Name,
                    arguments.RemovedReason,
                    arguments.CacheItem.Key));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (DiagnosticUtility.Host.ShouldTraceVerbose)
            {
                DiagnosticUtility.Host.TraceVerbose(String.Format("Memory cache '{0}': Action: GetEnumerator.", this.memoryCache.Name));
            }

            // The inner enumerator yields key and value pairs for the entries held at that moment.
            return ((IEnumerable)this.memoryCache).GetEnumerator();
        }

        void IDisposable.Dispose()
        {
            this.Dispose(true);
            // The finalizer has nothing left to do once disposal has run with true.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.memoryCache.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Moves Created to Active through Activate, Active to Changing to Changed through
        /// OnChanged, and any later state to Disposing and then Disposed; CompareExchange lets each
        /// transition happen only once across threads.
        /// </summary>
        private class EntityChangeMonitor : ChangeMonitor
        {
            private const Int32 CreatedState = 0;
            private const Int32 ActiveState = 1;
            private const Int32 ChangingState = 2;
            private const Int32 ChangedState = 3;
            private const Int32 DisposingState = 4;
            private const Int32 DisposedState = 5;

            private Action<EntityChangeMonitor> disposeCallback;
            private Int32 state;
            private String uniqueId;
            private IDataSourceCacheMonitor cacheMonitor;

            internal EntityChangeMonitor(IDataSourceCacheMonitor cacheMonitor)
            {
                this.cacheMonitor = cacheMonitor;
                // The 32-digit "N" format GUID is the monitor's key in the manager's dictionary.
                this.uniqueId = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);

                // Called last, after the fields are set, as ChangeMonitor requires of its
                // constructors.
                InitializationComplete();
            }

            public override String UniqueId
            {
                get
                {
                    return this.uniqueId;
                }
            }

            internal String CacheMonitorId
            {
                get
                {
                    return this.cacheMonitor?.Id;
                }
            }

            internal IDataSourceCacheMonitor CacheMonitor
            {
                get
                {
                    return this.cacheMonitor;
                }
            }

            internal void Activate(Action<EntityChangeMonitor> disposeCallback)
            {
                // Only the first Activate takes effect; clearing cacheMonitor drops the reference
                // to the data source monitor, after which CacheMonitorId returns null.
                if (Interlocked.CompareExchange(ref this.state, ActiveState, CreatedState) == CreatedState)
                {
                    this.disposeCallback = disposeCallback;
                    this.cacheMonitor = null;
                }
            }

            internal void OnChanged()
            {
                // Fires only from Active, so base.OnChanged is called at most once.
                if (Interlocked.CompareExchange(ref this.state, ChangingState, ActiveState) == ActiveState)
                {
                    base.OnChanged(null);
                    Interlocked.Exchange(ref this.state, ChangedState);
                }
            }

            protected override void Dispose(Boolean disposing)
            {
                // Exchanging to Disposing first means a concurrent second Dispose sees Disposing
                // and falls through the switch doing nothing.
                Int32 result = Interlocked.Exchange(ref this.state, DisposingState);

                switch (result)
                {
                    case ActiveState:
                    case ChangingState:
                    case ChangedState:
                        // For monitors activated by a manager, this removes the monitor from that
                        // manager's dictionary.
                        this.disposeCallback?.Invoke(this);
                        Interlocked.Exchange(ref this.state, DisposedState);
                        break;

                    case DisposedState:
                        // The exchange above overwrote Disposed, so it is restored.
                        Interlocked.Exchange(ref this.state, DisposedState);
                        break;
                }
            }
        }

        /// <summary>
        /// Tracks the active monitors for one data source monitor, keyed by UniqueId, and moves
        /// Created to Active on first use and Active to Disposing to Disposed when disposed.
        /// </summary>
        private class EntityChangeMonitorManager : IDisposable
        {
            private const Int32 CreatedState = 0;
            private const Int32 ActiveState = 1;
            private const Int32 DisposingState = 2;
            private const Int32 DisposedState = 3;

            private readonly ConcurrentDictionary<String, EntityChangeMonitor> changeMonitors = new ConcurrentDictionary<String, EntityChangeMonitor>();
            private Int32 state;
            private String id;
            private Action<EntityChangeMonitorManager> disposeCallback;
            private IDataSourceCacheMonitor cacheMonitor;

            internal EntityChangeMonitorManager(IDataSourceCacheMonitor cacheMonitor, Action<EntityChangeMonitorManager> disposeCallback)
            {
                this.cacheMonitor = cacheMonitor;
                this.disposeCallback = disposeCallback;
                // The id is copied so Id remains readable after disposal.
                this.id = cacheMonitor.Id;
            }

            internal String Id
            {
                get
                {
                    return this.id;
                }
            }

            public void Dispose()
            {
                Int32 result = Interlocked.Exchange(ref this.state, DisposingState);

                switch (result)
                {
                    case ActiveState:
                        // The owner's callback runs first, removing this manager from the cache's
                        // table before its monitors are disposed.
                        this.disposeCallback(this);

                        // A snapshot is taken because each monitor's Dispose removes it from
                        // changeMonitors through OnMonitorDisposed during the loop.
                        foreach (EntityChangeMonitor changeMonitor in this.changeMonitors.Values.ToList())
                        {
                            changeMonitor.Dispose();
                        }

                        Interlocked.Exchange(ref this.state, DisposedState);

                        break;

                    case DisposedState:
                        // The exchange above overwrote Disposed, so it is restored.
                        Interlocked.Exchange(ref this.state, DisposedState);

                        break;
                }
            }

            internal void EnsureInitialized()
            {
                // Only the caller that moves Created to Active registers the callback, so a shared
                // manager registers once.
                if (Interlocked.CompareExchange(ref this.state, ActiveState, CreatedState) == CreatedState)
                {
                    if (cacheMonitor.ActiveChangeCallbacks)
                    {
                        cacheMonitor.RegisterChangeCallback(OnChangedCallback, null);
                    }
                    else
                    {
                        Dispose();
                    }
                }
            }

            internal void ActivateMonitor(EntityChangeMonitor monitor)
            {
                // Monitors arriving after disposal has begun, or with a UniqueId already tracked,
                // are disposed at once.
                if (this.state == ActiveState && this.changeMonitors.TryAdd(monitor.UniqueId, monitor))
                {
                    monitor.Activate(OnMonitorDisposed);

                    // A dispose that began after the state check may have taken its snapshot
                    // before this monitor was added.
                    if (Volatile.Read(ref this.state) != ActiveState)
                    {
                        monitor.Dispose();
                    }
                }
                else
                {
                    monitor.Dispose();
                }
            }

            /// <summary>
            /// Any change notification from the data source disposes the whole manager; the state
            /// argument is unused.
            /// </summary>
            private void OnChangedCallback(Object state)
            {
                Dispose();
            }

            private void OnMonitorDisposed(EntityChangeMonitor monitor)
            {
                EntityChangeMonitor removedMonitor;
                this.changeMonitors.TryRemove(monitor.UniqueId, out removedMonitor);
            }
        }

        /// <summary>
        /// The static table maps each key to one lock object; counter counts holders and waiters,
        /// and the last one out removes the entry.
        /// </summary>
        private class KeyedLock : IDisposable
        {
            private static readonly ConcurrentDictionary<string, KeyedLock> lockTable = new ConcurrentDictionary<string, KeyedLock>();
            private readonly String key;
            private Int32 counter;
            private readonly Object lockObject = new Object();

            private KeyedLock(String key)
            {
                this.key = key;
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);

                try
                {
                    // The pair-based ICollection.Remove deletes the entry only if the key still
                    // maps to this instance.
                    if (Interlocked.Decrement(ref this.counter) <= 0)
                    {
                        ((ICollection<KeyValuePair<String, KeyedLock>>)lockTable).Remove(new KeyValuePair<String, KeyedLock>(this.key, this));
                    }
                }
                finally
                {
                    // In a finally block so the monitor is released even if the table removal
                    // throws.
                    Monitor.Exit(this.lockObject);
                }
            }

            /// <summary>
            /// Disposing the returned object releases the lock. Example: A holds the key with
            /// counter 1; B enters, counter 2, and waits; A disposes, counter 1, so no removal; B
            /// acquires, finds the same instance and returns.
            /// </summary>
            internal static IDisposable AcquireLock(String key)
            {
                while (true)
                {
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
                // Incrementing before Monitor.Enter lets a releasing holder see this waiter and
                // keep the entry in the table.
                Interlocked.Increment(ref this.counter);
                Monitor.Enter(this.lockObject);
            }

            private static KeyedLock KeyedLockFactory(String key)
            {
                return new KeyedLock(key);
            }
        }
    }
}
