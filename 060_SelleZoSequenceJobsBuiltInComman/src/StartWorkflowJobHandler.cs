/*
 * Runs a scheduled job that starts the active workflow of the workflow space named by a
 * StartWorkflowCommand. ExecuteAsync gets the definition and execution services from the job
 * context and resolves the space. It then starts the workflow under an impersonated identity, an
 * instance synchronization scope and the workflow's default cultures, reporting progress and
 * tracing as it goes. AuthenticateAndImpersonate supplies the impersonation scope and throws when
 * no user authenticates.
 */
using SelleZo.Sequence.Jobs.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.BuiltInCommands
{
    /// <summary>
    /// A job handler that starts a Sequence Workflow.
    /// </summary>
    public sealed class StartWorkflowJobHandler : IJobHandler
    {
        /// <summary>
        /// Launch a Sequence Workflow with the provided arguments.
        /// </summary>
        /// <param name="executionContext">JobExecutionContext.</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>Task.</returns>
        public Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
		{
            // The token is passed only to Task.Run, so it can stop the work from starting but is
            // not checked once the delegate runs.
            return Task.Run(() =>
            {
                executionContext.Status.Report(new JobProgressStatus("Executing..."));

                var wfDefinitionService = (IWorkflowDefinitionService)executionContext.GetService(typeof(IWorkflowDefinitionService));
                var wfExecutionService = (IWorkflowExecutionService)executionContext.GetService(typeof(IWorkflowExecutionService));

                WorkflowSpace workflowSpace = null;
                
                // A command of another type yields null; the job then skips the start and only
                // reports the closing status.
                var cmd = executionContext.Command as StartWorkflowCommand;
                
                DiagnosticUtility.Trace.TraceInformation(String.Format("Trying to get workflow space with ID \"{0:N}\", in order to start its active workflow.", cmd?.WorkflowSpaceId));
                // An unknown space ID makes TryGetWorkflowSpace return false, which also skips
                // straight to the end message rather than failing.
                if (cmd != null && wfDefinitionService.TryGetWorkflowSpace(cmd.WorkflowSpaceId, out workflowSpace))
                {
                    var workflow = workflowSpace.ActiveWorkflow;

                    // The scopes nest, so disposal runs in reverse: cultures are restored first,
                    // then the synchronization scope, then the impersonation.
                    using (AuthenticateAndImpersonate(executionContext))
                    {
                        using (new WorkflowInstanceSynchronizationScope())
                        {
                            using (Globalization.GlobalizationContext.Create(workflow.DefaultCulture, workflow.DefaultUICulture))
                            {
                                string tryMsg = String.Format("Starting an instance of the active workflow \"{0}\" of the workflow space {1}.", workflow.Name, workflowSpace.Name);
                                string successMessage = String.Format("An instance of the active workflow \"{0}\" of the workflow space {1} was successfully started.", workflow.Name, workflowSpace.Name);

                                executionContext.Status.Report(new JobProgressStatus(tryMsg));
                                DiagnosticUtility.Trace.TraceInformation(tryMsg);

                                // If starting throws, the success message and the final status are
                                // never reported, and the exception faults the returned task.
                                wfExecutionService.StartWorkflow(workflow);

                                executionContext.Status.Report(new JobProgressStatus(successMessage));
                                DiagnosticUtility.Trace.TraceInformation(successMessage);
                            }
                        }
                    }
                }

                executionContext.Status.Report(new JobProgressStatus("Execution ended."));
            },
            cancellationToken);
		}

        private SecurityContext AuthenticateAndImpersonate(JobExecutionContext executionContext)
        {
            var authenticationService = (IAuthenticationService)executionContext.GetService(typeof(IAuthenticationService));
            SecurityContext securityContext = null;
            var authenticatedUser = authenticationService.Authenticate();

            if (authenticatedUser != null)
            {
                securityContext = SecurityManager.Impersonate(authenticatedUser);
            }
            else
            {
                // Throwing here faults the task before the synchronization scope is entered, so no
                // workflow starts.
                throw new InvalidOperationException("ExAuthenticatedUserExpected");
            }

            return securityContext;
        }
    }
}
