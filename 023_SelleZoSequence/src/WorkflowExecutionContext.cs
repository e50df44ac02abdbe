/*
 * Scopes one execution of a workflow instance. The constructor increments the engine's busy count
 * and Dispose decrements it, so every context must be disposed to keep that count balanced.
 * PrepareForExecution takes the instance lock and may open a TransactionScope. Complete marks that
 * scope complete, and Dispose then disposes it, which commits or rolls back following
 * TransactionScope rules. Items offers a lazily created, synchronized dictionary that is cleared
 * on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Transactions;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence
{
    public sealed class WorkflowExecutionContext : IDisposable
    {
        #region Fields

        private readonly WorkflowInstance workflowInstance;
        private readonly WorkflowExecutionOptions executionOptions;

        /// <summary>
        /// Non-null only when PrepareForExecution created a scope of its own.
        /// </summary>
        private TransactionScope transactionScope;
        private IDictionary items;

        #endregion

        #region Constructors

        /// <summary>
        /// The lifetime manager service is optional; without it no busy count is tracked.
        /// </summary>
        internal WorkflowExecutionContext(WorkflowInstance workflowInstance, WorkflowExecutionOptions executionOptions)
        {
            this.workflowInstance = workflowInstance;
            this.executionOptions = executionOptions;

            // Increment Work In Progress.
            IWorkflowEngineLifeTimeManager lifeTimeManager =
                workflowInstance.Engine.GetService<IWorkflowEngineLifeTimeManager>();
            if (lifeTimeManager != null)
            {
                lifeTimeManager.IncrementBusyCount();
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// CompareExchange installs the new table only if the field is still null, so concurrent
        /// first readers all get the same synchronized table.
        /// </summary>
        internal IDictionary Items
        {
            get
            {
                if (this.items == null)
                {
                    Interlocked.CompareExchange(ref this.items,
                        Hashtable.Synchronized(new Hashtable()), null);
                }
                return this.items;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The lock duration is the workflow's ExecutionLockDuration, or the configured
        /// InstanceLockDuration when that is zero. Example: workflow 0, configuration 30s,
        /// transaction required with a 60s timeout gives a 60s lock, so the lock lasts at least as
        /// long as the transaction may. A zero or negative duration takes no lock.
        /// </summary>
        internal void PrepareForExecution()
        {
            TimeSpan lockDuration = workflowInstance.Workflow.ExecutionLockDuration;
            if (lockDuration == TimeSpan.Zero)
            {
                lockDuration = executionOptions.Configuration.InstanceLockDuration;
            }

            if (lockDuration > TimeSpan.Zero)
            {
                if (executionOptions.RequiresTransaction &&
                    executionOptions.TransactionTimeout > lockDuration)
                {
                    // Make lock duration same as transaction timeout.
                    lockDuration = executionOptions.TransactionTimeout;
                }
                // Acquire internal lock.
                workflowInstance.AcquireLockInternal(lockDuration);
            }

            // Create Transaction.
            if (executionOptions.RequiresTransaction && Transaction.Current == null)
            {
                // A scope is created only when a transaction is required and no ambient
                // transaction exists. Otherwise the work runs in the existing ambient transaction
                // and this context neither completes nor disposes it.
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.Timeout = executionOptions.TransactionTimeout;
                transactionOptions.IsolationLevel = executionOptions.TransactionIsolationLevel;
                this.transactionScope = new TransactionScope(
                    executionOptions.TransactionScopeOption, transactionOptions);
            }
        }

        /// <summary>
        /// Must be called before Dispose for the scope to commit; an uncompleted scope rolls back
        /// when it is disposed. Does nothing when no scope was created.
        /// </summary>
        internal void Complete()
        {
            if (transactionScope != null)
            {
                transactionScope.Complete();
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Clears the items, disposes the scope, then decrements the busy count even when disposing
        /// the scope failed. The scope field is nulled in finally so the scope is not disposed
        /// twice. When error tracing is on, the first error is traced. Only a scope disposal error
        /// is rethrown, after the decrement; an error from the decrement alone is swallowed.
        /// </summary>
        public void Dispose()
        {
            // Clear any items.
            if (items != null)
            {
                items.Clear();
                items = null;
            }

            // Dispose the transaction scope, keeping any error for tracing.
            Exception savedException = null;
            bool transactionFailed = false;
            try
            {
                if (this.transactionScope != null)
                {
                    transactionScope.Dispose();
                }
            }
            catch(Exception e)
            {
                // Catch Tx disposing error.
                savedException = e;
                transactionFailed = true;
            }
            finally
            {
                this.transactionScope = null;
            }

            // Decrement Work In Progress.
            IWorkflowEngineLifeTimeManager lifeTimeManager =
                workflowInstance.Engine.GetService<IWorkflowEngineLifeTimeManager>();
            if (lifeTimeManager != null)
            {
                try
                {
                    lifeTimeManager.DecrementBusyCount();
                }
                catch (Exception e)
                {
                    // A scope disposal error takes priority over a decrement error.
                    if (savedException == null)
                    {
                        savedException = e;
                    }
                }
            }

            // If any exception, trace it; only a Tx disposing error is returned into calling code.
            if (savedException != null && DiagnosticUtility.Runtime.ShouldTraceError)
            {
                DiagnosticUtility.Runtime.TraceErrorData(savedException);
            }

            if (transactionFailed)
            {
                throw savedException;
            }
        }
        #endregion
    }
}
