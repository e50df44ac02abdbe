/*
 * Holds the transaction and configuration settings that
 * WorkflowExecutionContext.PrepareForExecution reads, as plain mutable properties with no
 * validation.
 */
using System;
using System.Transactions;

using SelleZo.Sequence.Configuration;

namespace SelleZo.Sequence
{
    internal sealed class WorkflowExecutionOptions
    {
        #region Internal Fields

        private bool requiresTransaction;
        private TimeSpan transactionTimeout;
        /// <summary>
        /// Defaults to ReadUncommitted. The other fields start at their type defaults: false, a
        /// zero timeout, TransactionScopeOption.Required and a null configuration.
        /// </summary>
        private IsolationLevel transactionIsolationLevel = IsolationLevel.ReadUncommitted;
        private TransactionScopeOption transactionScopeOption;
        private WorkflowExecutionServiceConfigurationSection configuration;

        #endregion

        #region Constructors

        internal WorkflowExecutionOptions()
        {

        }

        #endregion

        #region Internal Properties

        internal bool RequiresTransaction
        {
            get { return this.requiresTransaction; }
            set { this.requiresTransaction = value; }
        }

        /// <summary>
        /// Besides setting the transaction timeout, this value raises the instance lock duration in
        /// PrepareForExecution whenever it is the larger of the two.
        /// </summary>
        internal TimeSpan TransactionTimeout
        {
            get { return this.transactionTimeout; }
            set { this.transactionTimeout = value; }
        }

        internal IsolationLevel TransactionIsolationLevel
        {
            get { return this.transactionIsolationLevel; }
            set { this.transactionIsolationLevel = value; }
        }

        internal TransactionScopeOption TransactionScopeOption
        {
            get { return this.transactionScopeOption; }
            set { this.transactionScopeOption = value; }
        }

        /// <summary>
        /// Its InstanceLockDuration is read whenever the workflow's own ExecutionLockDuration is
        /// zero, so it must be set before execution in that case.
        /// </summary>
        internal WorkflowExecutionServiceConfigurationSection Configuration
        {
            get { return this.configuration; }
            set { this.configuration = value; }
        }

        #endregion
    }
}
