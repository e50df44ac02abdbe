using System;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Handles the management of jobs in the current hosting process.
    /// </summary>
    public class JobHostComponent
        : IJobHostComponent, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobHostComponent"/> class.
        /// </summary>
        public JobHostComponent()
        {
        }

        /// <summary>
        /// Cleans up unmanaged resources when finalized by the garbage collector.
        /// </summary>
        /// <seealso cref="M:Dispose()"/>
        ~JobHostComponent()
        {
            // Passes false because other managed objects may already have been finalized by now,
            // so overrides must release only unmanaged resources on this path.
            Dispose(false);
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public virtual void Open()
        {
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public virtual void Close()
        {
        }


        #region IDisposable Implementation
        /// <summary>
        /// Releases all resources used by this <see cref="JobHostComponent"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Releases both managed and unmanaged resources; overrides of Dispose(bool) see true
            // only on this explicit call.
            Dispose(true);
            // Runs after cleanup so the finalizer does not repeat it.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="JobHostComponent"/> and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
