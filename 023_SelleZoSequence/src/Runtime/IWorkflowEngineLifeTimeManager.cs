namespace SelleZo.Sequence.Runtime
{
    #region using

    using System;
    using SelleZo.Sequence.Providers;

    #endregion
    /// <summary>
    /// Manages the workflow engine life time
    /// </summary>
    public interface IWorkflowEngineLifeTimeManager : IDisposable
    {
        /// <summary>
        /// Gets the current state of the workflow engine
        /// </summary>
        WorkflowEngineLifetimeState State { get; }

        /// <summary>
        /// raised when the workflow engine transitioned to stopped state
        /// </summary>
        event EventHandler Stopped;

        /// <summary>
        /// used for notify the workflow engine when no pending jobs are available has been made
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// Increments the busy count of the workflow engine and transitions the workflow engine life time manager to engine busy state if it was previousely in Engine Ready state
        /// </summary>
        void IncrementBusyCount();

        /// <summary>
        /// Decrements the busy count of the workflow engine and transitions the workflow engine life time manager to engine ready state if the count reaches zero.        
        /// </summary>
        void DecrementBusyCount();

        /// <summary>
        /// Starts the current workflow engine life time manager.
        /// ThrowException if the manager was not in stopped state
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the current engine life time manager with the supplied timeout and raises StopCompleted event or raises StopTimedout event if the timeout expires.
        /// ThrowException if the manager was not in busy state        
        /// </summary>
        /// <param name="timeout">the stop timeout</param>
        void Stop(TimeSpan timeout);
    }
}
