using SelleZo.Sequence.Runtime;
using System;

namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Exposes the workflow engine interface
    /// </summary>
    public interface IWorkflowEngine : IServiceProviderEx, IDisposable
    {
        /// <summary>
        /// Returns whether the engine state is started or not.
        /// The engine state be set using Start and Stop functions only
        /// </summary>
        Boolean IsStarted { get; }

        /// <summary>
        /// Starts the engine. The engine state must be in stopped state. Otherwise the exception “Already started operation.” is thrown.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the engine. The engine state must be in started state. Otherwise the exception “Not started operation.” is thrown.
        /// </summary>
        void Stop();
        /// <summary>
        /// Start and Stop raise these events after the IsStarted state changes.
        /// </summary>
        event EventHandler Started;
        event EventHandler Stopped;
    }
}
