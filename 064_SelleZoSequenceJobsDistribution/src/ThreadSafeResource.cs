namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;
    using System.Threading;

    using SelleZo.Sequence.Jobs.Utility;

    /// <summary>
    /// Holds one value behind the lock it inherits; every access goes through read, upgradable or
    /// write locking.
    /// </summary>
    internal class ThreadSafeResource<TResource> : ReaderWriterLockSlim
    {
        private TResource value;

        public ThreadSafeResource(TResource value)
        {
            this.value = value;
        }

        public TResource Read() => ReaderWriterLockExtensions.Read<TResource>(this, () => value);

        public T Read<T>(Func<TResource, T> func) => ReaderWriterLockExtensions.Read<T>(this, () => func(value));

        public void Read(Action<TResource> action) => ReaderWriterLockExtensions.Read(this, () => action(value));

        public T ReadUpgradable<T>(Func<TResource, T> func) => ReaderWriterLockExtensions.ReadUpgradable<T>(this, () => func(value));

        public void ReadUpgradable(Action<TResource> action) => ReaderWriterLockExtensions.ReadUpgradable(this, () => action(value));

        public void Write(Action<TResource> action) => ReaderWriterLockExtensions.Write(this, () => action(value));

        /// <summary>
        /// The function runs on the current value and its result is stored, both under the write
        /// lock.
        /// </summary>
        public void Write(Func<TResource, TResource> action) => ReaderWriterLockExtensions.Write<TResource>(this, () => value = action(value));

        public void Write(TResource newValue) => ReaderWriterLockExtensions.Write<TResource>(this, () => value = newValue);
    }
}
