/*
 * Enums for workflow persistence, instance status and locking, redirection, authorization, UI
 * scope and visibility, and variable refresh, plus stage item property names.
 */
using System;

namespace SelleZo.Sequence
{
	[Serializable]
	public enum WorkflowExecutionPersistenceMode
	{
		Default,
		InMemory
	}

	public enum WorkflowInstanceStatus : byte
	{
		Created,
		Executing,
		Idle,
		Completed,
		Deleting,
		Deleted,
		Aborting,
		Aborted
	}

	public enum WorkflowInstanceSynchronizationMode
	{
		PerScope,
		PerRequest,
		Disabled
	}

	public enum WorkflowInstanceSynchronizationScopeOption
	{
		Required,
		RequiresNew,
		Suppress
	}

	/// <summary>
	/// Flags: All is Manual | Automatic, which is 3; HasFlag(Disabled) is true for every value
	/// because Disabled is 0, so test Disabled by equality.
	/// </summary>
	[Flags]
	public enum WorkflowRedirectMode : byte
	{
		Disabled = 0,
		Manual = 1,
		Automatic = 2,
		All = Manual | Automatic
	}

	[Serializable]
	public enum WorkflowSpaceAuthorizationMode
	{
		OrganizationBased,
		RoleBased,
		// No mode chosen yet (the new-workflow wizard then lets the user choose); added for 039's callers.
		NotDefined
	}

	internal static class WorkflowStageItemSetPropertyNames
	{
		internal const string Id = "Id";
		internal const string Name = "Name";
	}

	[Serializable]
	public enum WorkflowUIScope : byte
	{
		Standalone,
		MasterWorkflow
	}

	[Serializable]
	public enum WorkflowUIVisibility : byte
	{
		Visible,
		Hidden,
		HiddenIfSubWorkflow
	}

	/// <summary>
	/// OperationalActivity falls back to LocalSync for WorkflowVariablesRefreshMode when none is
	/// set.
	/// </summary>
	public enum WorkflowVariableRefreshMode : byte
	{
		None,
		LocalSync,
		LocalAsync,
		AllSync,
		AllAsync
	}
}
