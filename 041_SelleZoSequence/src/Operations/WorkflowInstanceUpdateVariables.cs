/*
 * Implements the update-variables operation. The context carries a name-to-value map and a
 * throwOnError flag to the singleton handler, whose only policy is the ExecuteInstance
 * authorization check. Execute runs inside ExecuteInternal and writes each entry into the
 * instance's Variables one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.SequenceTypes;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceUpdateVariablesOperationContext

    internal sealed class WorkflowInstanceUpdateVariablesOperationContext : WorkflowInstanceActionOperationContext
    {
        Dictionary<string, object> namedVariableValues;

        /// <summary>
        /// The third base argument is fixed to false. throwOnError is forwarded to the base and
        /// read back as ThrowOnError during Execute.
        /// </summary>
        public WorkflowInstanceUpdateVariablesOperationContext(WorkflowInstance workflowInstance, Dictionary<string, object> namedVariableValues, bool throwOnError)
            : base(WorkflowInstanceUpdateVariablesOperationHandler.Instance, workflowInstance, false, throwOnError)
        {
            this.namedVariableValues = namedVariableValues;
        }

        internal Dictionary<string, object> NamedVariableValues { get { return namedVariableValues; } }
    }

    #endregion

    #region WorkflowInstanceUpdateVariablesOperationHandler

    internal sealed class WorkflowInstanceUpdateVariablesOperationHandler : WorkflowInstanceActionOperationHandler<WorkflowInstanceUpdateVariablesOperationContext>
    {
        static readonly WorkflowInstanceUpdateVariablesOperationHandler instance = new WorkflowInstanceUpdateVariablesOperationHandler();

        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        WorkflowInstanceUpdateVariablesOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();

            policies.Add(new WorkflowAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ExecuteInstance));

            this.policies = policies.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceUpdateVariablesOperationHandler Instance { get { return instance; } }

        protected override void Execute(WorkflowInstanceUpdateVariablesOperationContext operationContext)
        {
            Dictionary<string, object> namedVariableValues = operationContext.NamedVariableValues;

            // A null map makes the operation a no-op.
            if (namedVariableValues != null)
            {
                IDictionary<string, object> variables = operationContext.WorkflowInstance.Variables;
                bool throwOnError = operationContext.ThrowOnError;

                // Entries are written independently, in the dictionary's enumeration order. Writes
                // that succeed are not undone when a later one fails.
                foreach (KeyValuePair<string, object> item in namedVariableValues)
                {
                    try
                    {
                        variables[item.Key] = item.Value;
                    }
                    catch (Exception e)
                    {
                        // With throwOnError set, the first failing write ends the loop and the
                        // exception escapes, so entries not yet reached are skipped.
                        if (throwOnError)
                            throw e;

                        // Without throwOnError, a failing entry is only traced when error tracing
                        // is on, and the loop continues. For example, with {"A":1, "B":x, "C":3}
                        // where writing B fails, A and C are still set.
                        if (DiagnosticUtility.Runtime.ShouldTraceError)
                            DiagnosticUtility.Runtime.TraceErrorData(e);
                    }
                }
            }
        }
    }

    #endregion
}
