using System;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Flag values, so modes can be combined. No member has the value 0, so an empty combination
	/// has no name.
	/// </summary>
	[Flags]
	public enum ActivityExecutionPersistenceMode
	{
		Default = 1,
		InMemory = 2,
		External = 4,
		All = Default | InMemory | External
	}

	[Serializable]
	public enum ActivityInstanceResult : byte
	{
		None,
		Succeeded,
		Faulted,
		Compensated,
		Canceled
	}

	[Serializable]
	public enum ActivityInstanceStatus : byte
	{
		/// <summary>
		/// These numbers are stored as bytes, so existing values must not be renumbered.
		/// </summary>
		Created = 0,
		EventIssued = 1,
		Pending = 2,
		Executed = 3,
		Redirected = 4,
		Completed = 5,
		Deleted = 6,
		RolledBack = 7,
		// A listener step (part 009's e-mail listener) that has stored its first message and keeps
		// taking more; waiting to be reset; stopped without completing.
		WaitingForInput = 8,
		WaitingForReset = 9,
		Aborted = 10
	}

	/// <summary>
	/// CanExecuteActivity reports a failure through the ref exception parameter instead of
	/// throwing.
	/// </summary>
	public interface IActivityExecutionHandler
	{
		bool CanExecuteActivity(ActivityExecutionContext executionContext, ref Exception exception);
		void ExecuteActivity(ActivityExecutionContext executionContext);
	}

	public interface IActivityOperationContext
	{
		IActivityExecutionHandler Handler { get; }
	}
}
