/*
 * Builds the exceptions that the runtime, engine and hosting code raises when it is used in the
 * wrong state or order. Each method only constructs and returns the exception, so nothing is
 * thrown here and the caller has to throw the result. Most are InvalidOperationException with a
 * fixed English sentence. The rest take their text from Rs members, and a few fill one placeholder
 * by plain string replacement rather than by formatting.
 */
using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// The exceptions of the runtime, engine and hosting classes.
	/// </summary>
	internal static partial class ThrowUtil
	{
		internal static Exception WorkflowEngineIsNotStarted()
		{
			return new InvalidOperationException(Rs.ExWorkflowEngineIsNotStarted);
		}

		internal static Exception ServiceNotAddedToEngine(Type serviceType)
		{
			// serviceType must not be null, because its FullName is read while the message is
			// built. Replace swaps every "{serviceType}" in the text, so a text that holds it
			// twice shows the name twice, and a text without it is left unchanged.
			return new InvalidOperationException(Rs.ExEngineServiceNotAddedToEngine.Replace("{serviceType}", serviceType.FullName));
		}

		internal static Exception DataProviderNotAddedToEngine(Type providerType)
		{
			// The type is appended in parentheses instead of filling a placeholder. A provider
			// type A.B makes the message end with " (A.B)".
			return new InvalidOperationException(Rs.ExEngineDataProviderNotAddedToWorkflowPersistenceService + " (" + providerType.FullName + ")");
		}

		internal static Exception WorkflowEngineDoesNotBelongToWorkflowRuntime()
		{
			return new InvalidOperationException("The workflow engine was not started by this workflow runtime.");
		}

		internal static Exception UnexpectedCallToDecrementBusyCount()
		{
			return new InvalidOperationException("DecrementBusyCount was called more times than IncrementBusyCount.");
		}

		/// <summary>
		/// These three messages state the rules for engine context scopes: nested scopes close
		/// innermost first, each on the thread that opened it, and the context must not change
		/// while a scope is open.
		/// </summary>
		internal static Exception InterleavedWorkflowEngineContextScopes()
		{
			return new InvalidOperationException("Workflow engine scopes must be disposed in the reverse order of their creation.");
		}

		internal static Exception InvalidWorkflowEngineContextScopeThread()
		{
			return new InvalidOperationException("A workflow engine scope must be disposed on the thread that created it.");
		}

		internal static Exception WorkflowEngineContextModifiedInsideScope()
		{
			return new InvalidOperationException("The workflow engine context was changed inside a workflow engine scope.");
		}

		/// <summary>
		/// The three single-instance rules differ in reach: one singleton host in all, one runtime
		/// per host, and one environment per application domain.
		/// </summary>
		internal static Exception OnlyOneSingletonWorkflowRuntimeHostCanBeCreated()
		{
			return new InvalidOperationException("Only one singleton workflow runtime host can be created.");
		}

		internal static Exception OnlyOneWorkflowRuntimeCanBeCreated()
		{
			return new InvalidOperationException("Only one workflow runtime can be created for this host.");
		}

		internal static Exception OnlyOneWorkflowRuntimeEnvironmentCanBeCreated()
		{
			return new InvalidOperationException("Only one workflow runtime environment can be created in an application domain.");
		}

		internal static Exception SingletonWorkflowRuntimeCanNotBeShutDownDirectly()
		{
			return new InvalidOperationException("The singleton workflow runtime can only be shut down through its host.");
		}

		/// <summary>
		/// Keeps the original failure as InnerException, so its type and stack trace survive the
		/// wrapping.
		/// </summary>
		internal static Exception UnableToCreateApplicationDomainForHost(Exception innerException)
		{
			return new InvalidOperationException("Unable to create the application domain for the workflow runtime host.", innerException);
		}

		internal static Exception UnableToCreateWorkflowRuntimeEnvironment()
		{
			return new InvalidOperationException("Unable to create the workflow runtime environment.");
		}

		internal static Exception WorkflowRuntimeCallContextIsNotAvailable()
		{
			return new InvalidOperationException("The workflow runtime call context is not available.");
		}

		internal static Exception WorkflowRuntimeEnvironmentShuttingDown()
		{
			return new InvalidOperationException("The workflow runtime environment is shutting down.");
		}

		internal static Exception PredefinedDataSourceDefinitionAlreadyRegistered(Guid id)
		{
			// The Guid fills {typeName} in its default form of hyphenated hex digits.
			return new InvalidOperationException(Rs.ExPredefinedDataSourceDefinitionAlreadyRegistered.Replace("{typeName}", id.ToString()));
		}

		internal static Exception CannotEditAttachedWorkflowElement()
		{
			return new InvalidOperationException(Rs.ExCannotEditAttachedWorkflowElement);
		}

		internal static Exception AuthenticatedUserExpected()
		{
			return new InvalidOperationException(Rs.ExAuthenticatedUserExpected);
		}
	}
}
