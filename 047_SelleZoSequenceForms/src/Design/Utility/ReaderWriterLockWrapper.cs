/*
 * Wraps a System.Threading.ReaderWriterLock so a lock can be held for the span of a using block.
 * Reading ReadLock or WriteLock waits with no timeout until the lock is taken, then returns a
 * disposable whose Dispose releases that same kind of lock. Both release helpers are built once in
 * the constructor and hold only a reference to the shared lock.
 */
namespace SelleZo.Sequence.Forms.Design.Utility {
    using System;
    using System.Threading;

    internal sealed class ReaderWriterLockWrapper {
        private ReaderWriterLock rwLock;
        private AutoReaderRelease arr;
        private AutoWriterRelease awr;

        internal ReaderWriterLockWrapper() : base() {
            this.rwLock = new ReaderWriterLock();
            this.awr = new AutoWriterRelease(this.rwLock);
            this.arr = new AutoReaderRelease(this.rwLock);
        }

        /// <summary>
        /// Each read of this property takes the lock, so every read must be paired with exactly one
        /// Dispose of the returned object, or the lock stays held.
        /// </summary>
        internal IDisposable ReadLock {
            get {
                this.rwLock.AcquireReaderLock(-1);
                return arr;
            }
        }

        internal IDisposable WriteLock {
            get {
                this.rwLock.AcquireWriterLock(-1);
                return awr;
            }
        }

        private struct AutoReaderRelease : IDisposable {

            private ReaderWriterLock rwLock;

            public AutoReaderRelease(ReaderWriterLock rwLock) {
                this.rwLock = rwLock;
            }

            public void Dispose() {
                this.rwLock.ReleaseReaderLock();
            }
        }

        private struct AutoWriterRelease : IDisposable {

            private ReaderWriterLock rwLock;

            public AutoWriterRelease(ReaderWriterLock rwLock) {
                this.rwLock = rwLock;
            }

            public void Dispose() {
                this.rwLock.ReleaseWriterLock();
            }
        }
    }
}
